using System.Collections.Generic;
using PridaVia;
/// <summary>
/// 更新密码
/// </summary>
public struct SmsSendEditPWProto : WebProto {

    /// <summary> API </summary>
    public const string Api = "/yg/game/sms/reset";
    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile;
    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
    {
        string url = string.Format(GameEntry.Http.RealWebAccount + Api);

        // The dictionary comes from a shared pool, so Clear drops keys left by its previous use.
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();

        // Mobile is sent unchanged; null is not checked.
        param["mobile"] = Mobile;

        GameEntry.Http.SendData(url, callback, true, false, param);
    }
}
