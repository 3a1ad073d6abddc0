/*
 * Sends the uuid and nickname to the quick-login endpoint under the account base address as a
 * pooled dictionary body, cleared first since a pooled object may still hold keys from an earlier
 * use.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
public struct QuickLoginProto:WebProto
{
    public const string Api = "/yg/game/account/quickLogin";
    public string UuId;
    public string NickName;
    public void Send(HttpSendDataCallBack callback)
    {
        var url = $"{GameEntry.Http.RealWebAccount}"+Api;
        var dic = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        dic.Clear();
        dic["uuid"] = UuId;
        dic["nickName"] = NickName;
        GameEntry.Http.SendDataNoneBlocking(url, callback, true,false, dic);
    }
}
