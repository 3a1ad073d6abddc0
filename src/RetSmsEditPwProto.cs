/*
 * Parses an SMS code reply. If smsCode is there it fills SmsCode; otherwise the MsgCode status is
 * read. The result goes to a callback.
 */
using PridaVia;
using LitJson;

/// <summary>
/// 发送验证码
/// </summary>
public struct RetSmsEditPwProto
{
    public int MsgCode;
    public int SmsCode;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetSmsEditPwProto> onComplete)
    {
        RetSmsEditPwProto protoEntity = new RetSmsEditPwProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Only one branch runs, so one of the two fields is set for each reply and the other
            // keeps 0.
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
