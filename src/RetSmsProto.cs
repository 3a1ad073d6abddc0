/*
 * Reads either an SMS code or a MsgCode status from a JSON reply and passes the struct to a
 * callback.
 */
using PridaVia;
using LitJson;

/// <summary>
/// 发送验证码
/// </summary>
public struct RetSmsProto
{
    public int MsgCode;
    public int SmsCode;
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetSmsProto> onComplete)
    {
        RetSmsProto protoEntity = new RetSmsProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Only one branch runs, so a reply gives SmsCode or MsgCode, never both. An empty
            // reply leaves both at 0.
            if(jd["smsCode"] != null)
            {
                protoEntity.SmsCode = int.Parse(jd["smsCode"].ToString());
            }else
            {
                protoEntity.MsgCode = int.Parse(jd["MsgCode"].ToString());
            }
           
        }
        onComplete?.Invoke(protoEntity);
    }
}
