/*
 * Requests the single-music rank list for one course type, game type and reference id, sending all
 * three as a pooled dictionary body through the same send call the course rank request uses.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RankSingleProto : WebProto
{
    public const string Api = "/yg/game/v2/singleMusic/rank/list";

    public int CourseType;//1课程2免费3专享
    public int GameType;//1霸王2上龙
    public long RefId;//课程关卡id或音乐id

    public void Send(HttpSendDataCallBack callback)
    {

        var url = $"{GameEntry.Http.RealWebAccount}" + Api;
        var dic = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        dic.Clear();
        dic["courseType"] = CourseType;
        dic["gameType"] = GameType;
        dic["refId"] = RefId;
        GameEntry.Http.SendData(url, callback, false, true, false, dic);
    }



}
