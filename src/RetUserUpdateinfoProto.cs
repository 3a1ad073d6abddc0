/*
 * Parses the reply to a user info update into either the new head image or a status code, and
 * hands it to a callback.
 */
using PridaVia;
using LitJson;

/// <summary>
/// 更新用户信息
/// </summary>
public struct RetUserUpdateinfoProto
{
    public int MsgCode;
    public string ImgHead;
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetUserUpdateinfoProto> onComplete)
    {
        RetUserUpdateinfoProto protoEntity = new RetUserUpdateinfoProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // If imgHead is there, MsgCode stays 0. If not, ImgHead stays null and MsgCode is read
            // instead.
            if(jd["imgHead"] != null)
            {
                protoEntity.ImgHead = jd["imgHead"].ToString();
            }else
            {
                protoEntity.MsgCode = int.Parse(jd["MsgCode"].ToString());
            }
        }
        onComplete?.Invoke(protoEntity);
    }
}
