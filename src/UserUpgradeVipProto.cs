/*
 * Sends the chosen VIP type to the upgrade endpoint as a non-blocking request, and the reply goes
 * to the given callback.
 */
using PridaVia;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// VIP支付协议
/// </summary>
public struct UserUpgradeVipProto : WebProto
{
    /// <summary> API </summary>
    public const string Api = "/yg/game/v2/user/upgradeVip";

    /// <summary>
    /// VIP类型
    /// </summary>
    public int Vip;

    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
    {
        string url = string.Format(GameEntry.Http.RealWebAccount + Api);
        // The parameter dictionary comes from a shared pool, so it is cleared first and no earlier
        // keys are sent along with vip.
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();
        param["vip"] = Vip;

        GameEntry.Http.SendDataNoneBlocking (url, callback, true, false, param);
    }
}
