/*
 * Turns the logon reply into a player record, saves the returned authorization in PlayerPrefs and
 * then hands the record to the callback. An empty body skips both parsing and saving, so the
 * callback gets an all-default record and the stored token keeps its earlier value.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetAccountLogonProto {
    public int MsgCode;
    public int UserId;
    public string OpenId;
    public string AppleId;
    public string Mobile;
    public string NickName;
    public string ImgHead;
    public int Score;
    public long Time;
    public bool IsBind;
    public string DeviceId;
    public string ImgBg;
    public string ImgPet;
    public int Vip;
    public string Authorization;
    public int ChallengeType;
    public static void GetEntity(string value, BaseAction<RetAccountLogonProto> onComplete) {
        RetAccountLogonProto info = new RetAccountLogonProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            info.UserId = int.Parse(data["userId"].ToString());
            info.OpenId = data["openId"].ToString();
            info.AppleId = data["appleId"].ToString();
            info.Mobile = data["mobile"].ToString();
            info.NickName = data["nickName"].ToString();
            info.ImgHead = data["imgHead"].ToString();
            info.Score = int.Parse(data["score"].ToString());
            info.Time = long.Parse(data["time"].ToString());
            // IsBind is true only when the field's text is exactly "1"; any other value gives
            // false.
            info.IsBind = data["isBind"].ToString() == "1";
            info.DeviceId = data["deviceId"].ToString();
            info.ImgBg = data["imgBg"].ToString();
            info.ImgPet = data["imgPet"].ToString();
            info.Vip = int.Parse(data["vip"].ToString());
            info.Authorization = data["authorization"].ToString();
            // challengeType is optional, and when it is absent ChallengeType stays 0.
            if (data.ContainsKey("challengeType"))
            {
                info.ChallengeType = int.Parse(data["challengeType"].ToString());

            }
            // The token is written only after every field above has parsed, so a parse failure
            // earlier leaves the stored value unchanged.
            PlayerPrefs.SetString(CommonConst.Authorization, info.Authorization);
        }
        if (onComplete != null) {
            onComplete(info);
        }
    }
}
