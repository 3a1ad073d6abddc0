/*
 * Reads a challenge QR code and its id from the reply; the id is read only when a non-null qrCode
 * is present, so otherwise both stay at their defaults, null and 0.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetChallengeQRCodeProto
{
    public string QrCode;
    public int Id;

    public static void GetEntity(string value, BaseAction<RetChallengeQRCodeProto> onComplete)
    {
        RetChallengeQRCodeProto entity = new RetChallengeQRCodeProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            if (data.ContainsKey("qrCode") && data["qrCode"] != null)
            {
                entity.QrCode = data["qrCode"].ToString();
                entity.Id = int.Parse(data["id"].ToString());
            }
        }
        if (onComplete != null)
        {
            onComplete(entity);
        }
    }
}
