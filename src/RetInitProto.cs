using PridaVia;
using LitJson;

/// <summary>
/// 初始化返回协议
/// </summary>
public struct RetInitProto
{
    /// <summary> 版本号 </summary>
    public ushort InnerVersion;
    /// <summary> 服务器时间 </summary>
    public long ServerTime;
    /// <summary> 网址 </summary>
    public string SourceUrl;
    /// <summary> 商店地址 </summary>
    public string StoreAddress;
    /// <summary> TD AppID </summary>
    public string TDAppId;
    /// <summary> 是否开启TD </summary>
    public bool IsOpenTD;
    /// <summary> 支付服务器号 </summary>
    public int PayServerNo;

    /// <summary>
    /// 从服务器返回的JSON当中获取协议体
    /// </summary>
    public static void GetEntity(string value, BaseAction<RetInitProto> onComplete)
    {
        // All fields keep their defaults when the reply is null or empty.
        RetInitProto result = new RetInitProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // A missing key or a value above 65535 throws here.
            result.InnerVersion = ushort.Parse(jd["innerVersion"].ToString());
            result.ServerTime = long.Parse(jd["serverTime"].ToString());
            // StoreAddress is never read from the reply, so it is always null.
            result.SourceUrl = jd["sourceUrl"].ToString();
            result.TDAppId = jd["tDAppId"].ToString();
            // Only the exact text "1" counts as enabled; "true" or "0" give false.
            result.IsOpenTD = jd["isOpenTD"].ToString() == "1";
            result.PayServerNo = int.Parse(jd["payServerNo"].ToString());
        }

        onComplete?.Invoke(result);
    }
}
