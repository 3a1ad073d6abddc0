/*
 * Fetches the rank list by putting the user id and a fixed page size of 50 in the query string,
 * and sends no body dictionary.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RankingUserProto : WebProto {
    public const string Api = "/yg/game/rank/list";
    public int UserId;

    public int Count;

    public void Send(HttpSendDataCallBack callback) {
        var url = $"{GameEntry.Http.RealWebAccount}" + Api;
        GameEntry.Http.SendData(
            $"{url}?userId={UserId}&pageSize=50",
            callback, false, false, null
        );
    }
}
