using PridaVia;
using LitJson;
using UnityEngine;

/// <summary>
/// 快速登录
/// </summary>
public struct RetQuickLogonProto
{
    /// <summary> 状态码 </summary>
    public int MsgCode;
    /// <summary> 用户ID </summary>
    public int UserId;
    /// <summary> 微信ID </summary>
    public string OpenId;
    /// <summary> Apple ID </summary>
    public string AppleId;
    /// <summary> Mobile </summary>
    public string Mobile;
    /// <summary> 昵称 </summary>
    public string NickName;
    /// <summary> 头像地址 </summary>
    public string ImgHead;
    /// <summary> 积分 </summary>
    public int Score;
    /// <summary> 服务器时间 </summary>
    public long Time;
    /// <summary> 是否绑定 </summary>
    public bool IsBind;
    /// <summary> 机器ID </summary>
    public string DeviceId;
    /// <summary> 背景图片ID </summary>
    public string ImgBg;
    /// <summary> 宠物图片ID </summary>
    public string ImgPet;
    /// <summary> VIP </summary>
    public int Vip;
    /// <summary> token </summary>
    public string authorization;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetQuickLogonProto> onComplete)
    {
        // A null or empty reply gives a default struct and leaves the stored token untouched.
        RetQuickLogonProto protoEntity = new RetQuickLogonProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Every key is required; a missing one throws before the token is saved.
            protoEntity.UserId = int.Parse(jd["userId"].ToString());
            protoEntity.OpenId = jd["openId"].ToString();
            // Mobile is never filled from this reply and stays null.
            protoEntity.AppleId = jd["appleId"].ToString();
            protoEntity.NickName = jd["nickName"].ToString();
            protoEntity.ImgHead = jd["imgHead"].ToString();
            protoEntity.Score = int.Parse(jd["score"].ToString());
            protoEntity.Time = long.Parse(jd["time"].ToString());
            // Only "1" means bound.
            protoEntity.IsBind = jd["isBind"].ToString() == "1";
            protoEntity.DeviceId = jd["deviceId"].ToString();
            protoEntity.ImgBg = jd["imgBg"].ToString();
            protoEntity.ImgPet = jd["imgPet"].ToString();
            protoEntity.Vip = int.Parse(jd["vip"].ToString());
            protoEntity.authorization = jd["authorization"].ToString();

            // The token is persisted before the callback runs, so later requests can read it from
            // PlayerPrefs.
            PlayerPrefs.SetString(CommonConst.Authorization, protoEntity.authorization);
        }

        onComplete?.Invoke(protoEntity);
    }
}
