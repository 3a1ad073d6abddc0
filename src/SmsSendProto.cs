using System.Collections.Generic;
using PridaVia;
/// <summary>
/// 发送验证码
/// </summary>
public struct SmsSendProto : WebProto {

    /// <summary> API </summary>
    public const string Api = "/yg/game/sms/send";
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

        // Pooled dictionary; clear it before filling to avoid stale keys.
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();

        // The number is passed through with no format check.
        param["mobile"] = Mobile;

        GameEntry.Http.SendData(url, callback, true, false, param);
    }
}
