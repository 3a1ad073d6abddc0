using PridaVia;
using System.Collections.Generic;

/// <summary>
/// 课程课程类型，游戏类型
/// </summary>
public struct ShowGameType : WebProto {

    /// <summary> API </summary> 
    public const string Api = "/yg/game/v2/showGameType";
    /// <summary>
    /// 微课本ID
    /// </summary>
    public int CourseType;
    /// <summary>
    /// 游戏类型
    /// </summary>
    public int GameType;
    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
    {
        // string.Format has no arguments here, so braces in the URL would throw.
        string url = string.Format(GameEntry.Http.RealWebAccount+ Api);
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();
        // Only courseType is sent; GameType is not included in the request.
        param["courseType"] = CourseType;

        // Sent with the non-blocking variant of the request.
        GameEntry.Http.SendDataNoneBlocking(url, callback, true, false, param);
    }
}
