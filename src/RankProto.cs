/*
 * Builds a rank-list request from course type, game type, level, an optional music id and a row
 * limit, and sends it as a pooled dictionary body to the account base address.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RankProto : WebProto
{
    public const string Api = "/yg/game/v2/course/rank/list";

    public int CourseType;//1节拍2.节奏
    public int GameType;//1霸王2上龙
    public int LevelId;//关卡等级
    public int MusicId;//音乐id
    public int Limit;//返回数量

    public void Send(HttpSendDataCallBack callback)
    {

        var url = $"{GameEntry.Http.RealWebAccount}" + Api;
        var dic = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        dic.Clear();
        dic["courseType"] = CourseType;
        dic["gameType"] = GameType;
        dic["levelId"] = LevelId;
        // A MusicId of 0 leaves the musicId key out of the body entirely; any other value is sent
        // as is.
        if (MusicId != 0)
        {
            dic["musicId"] = MusicId;
        }
        dic["limit"] = Limit;
        GameEntry.Http.SendData(url, callback, false, true, false, dic);
    }



}
