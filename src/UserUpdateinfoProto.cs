using System.Collections.Generic;
using PridaVia;
/// <summary>
/// 用户修改信息
/// </summary>
public struct UserUpdateinfoProto : WebProto {

    /// <summary> API </summary>
    public const string Api = "/yg/game/v2/user/updateInfo";
    /// <summary>
    /// 用户ID
    /// </summary>
    public int UserId;
    /// <summary>
    /// 头像
    /// </summary>
    public string ImgHead;
    /// <summary>
    /// 昵称
    /// </summary>
    public string NickName;
    /// <summary>
    /// 背景ID
    /// </summary>
    public int BgId;
    /// <summary>
    /// 宠物ID
    /// </summary>
    public int PetId;
    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
    {
        string url = string.Format(GameEntry.Http.RealWebAccount + Api);

        // Pooled dictionary; Clear removes keys from earlier requests.
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();

        // UserId is never sent; the server has to identify the user another way.
        param["imgHead"] = ImgHead;
        param["nickName"] = NickName;
        param["bgId"] = BgId;
        param["petId"] = PetId;
        
        // Null ImgHead or NickName values are sent as they are.
        GameEntry.Http.SendData(url, callback, true, false, param);
    }
}
