/*
 * Parses the registration reply: a nonzero MsgCode marks failure and skips the profile fields,
 * while a zero or absent code fills the profile and saves the authorization token to PlayerPrefs.
 * The callback runs in every case.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetAccoutRegProto {
    public int MsgCode;
    public int UserId;
    public string OpenId;
    public string Mobile;
    public string NickName;
    public string ImgHead;
    public int Score;
    public long Time;
    public bool IsBind;
    public string DeviceId;
    public string ImgBg;
    public string ImgPet;

    public static void GetEntity(string value, BaseAction<RetAccoutRegProto> onComplete) {
        RetAccoutRegProto info = new RetAccoutRegProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            // A reply without MsgCode counts as code 0, so it is read as a success.
            int msgCode = data.ContainsKey("MsgCode") ? int.Parse(data["MsgCode"].ToString()) : 0;
            if (msgCode == 0) {
                info.UserId = int.Parse(data["userId"].ToString());
                info.OpenId = data["openId"].ToString();
                info.Mobile = data["mobile"].ToString();
                info.NickName = data["nickName"].ToString();
                info.ImgHead = data["imgHead"].ToString();
                info.Score = int.Parse(data["score"].ToString());
                info.Time = long.Parse(data["time"].ToString());
                info.IsBind = data["isBind"].ToString() == "1";
                info.DeviceId = data["deviceId"].ToString();
                info.ImgBg = data["imgBg"].ToString();
                info.ImgPet = data["imgPet"].ToString();
                // The token goes only to PlayerPrefs, since the struct has no field for it.
                PlayerPrefs.SetString(CommonConst.Authorization, data["authorization"].ToString());
            }
            // Set after the branch so a failed reply still reports its code, for example 5, with
            // every profile field left at its default.
            info.MsgCode = msgCode;
        }
        if (onComplete != null) {
            onComplete(info);
        }
    }
}
