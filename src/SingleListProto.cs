using PridaVia;
using System.Collections.Generic;
/// <summary>
/// 全部曲库
/// </summary>
public struct SingleListProto : WebProto {

    /// <summary> API </summary> 
    public const string Api = "/yg/game/v2/singleMusic/list";
    /// <summary>
    /// 游戏类型
    /// </summary>
    public int GameType;
    /// <summary>
    /// 页码
    /// </summary>
    public int Page;
    /// <summary>
    /// 每页个数
    /// </summary>
    public long Limit;
    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
    {
        // The URL gets no placeholders; Format only passes the text through.
        string url = string.Format(GameEntry.Http.RealWebAccount + Api);
        Dictionary<string, object> param = GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>();
        param.Clear();
        param["gameType"] = GameType;
        param["page"] = Page;
        // Limit is a long and is sent as-is alongside page and gameType.
        param["limit"] = Limit;

        // This overload takes one more bool flag than the other SendData calls.
        GameEntry.Http.SendData(url, callback, false, true, false, param);
    }
}
