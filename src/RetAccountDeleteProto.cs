/*
 * Parses the account-delete reply and always passes a result to the callback, even when the body
 * is empty and every field keeps its default.
 */
using PridaVia;
using LitJson;
using UnityEngine;


public struct RetAccountDeleteProto
{
    public bool IsSuccess;
    public int MsgCode;

    public static void GetEntity(string value, BaseAction<RetAccountDeleteProto> onComplete)
    {
        RetAccountDeleteProto info = new RetAccountDeleteProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // Only the text "1" counts as success, and MsgCode is parsed only when the reply
            // reports failure.
            info.IsSuccess = data["IsSuccess"].ToString() == "1";
            if (!info.IsSuccess)
            {
                info.MsgCode = int.Parse(data["MsgCode"].ToString());

            }
        }

        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
