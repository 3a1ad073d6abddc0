/*
 * Turns a VIP payment reply into a success flag and passes it to a callback.
 */
using PridaVia;
using LitJson;

/// <summary>
/// VIP支付
/// </summary>
public struct RetUserUpgradeVipProto
{
    public int IsSuccess;
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetUserUpgradeVipProto> onComplete)
    {
        RetUserUpgradeVipProto protoEntity = new RetUserUpgradeVipProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Only the key's presence is checked, not its value. IsSuccess becomes 1 if it is
            // there, and otherwise stays 0, as it does for an empty reply.
            if(jd["IsSuccess"] != null)
            {
                protoEntity.IsSuccess = 1;
            }
        }
        onComplete?.Invoke(protoEntity);
    }
}
