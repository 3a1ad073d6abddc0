using PridaVia;
using System.Collections.Generic;

/// <summary>
/// 用户背包
/// </summary>
public struct UserPackageProto : WebProto {

	/// <summary> API </summary>
	public const string Api = "/yg/game/v2/user/package";

    /// <summary>
    /// 协议发送
    /// </summary>
    /// <param name="callback"></param>
    public void Send(HttpSendDataCallBack callback)
	{
		string url = string.Format(GameEntry.Http.RealWebAccount + Api);
        // Takes a pooled dictionary and clears it, but the request is sent with null params.
        GameEntry.Pool.DequeueClassObject<Dictionary<string, object>>().Clear();
        // Sent without a body through the non-blocking path.
        GameEntry.Http.SendDataNoneBlocking (url, callback, false, false, null);
	}
}
