/*
 * Reads an optional delay setting from a JSON reply and passes it to a callback.
 */
using PridaVia;
using LitJson;

/// <summary>
/// Midi设置
/// </summary>
public struct RetMidiSettingGetProto
{
    public int DelayValue;
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMidiSettingGetProto> onComplete)
    {
        RetMidiSettingGetProto protoEntity = new RetMidiSettingGetProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);

            // A reply without "delayValue" gives 0, the same as an empty reply, so callers cannot
            // tell the two apart.
            if (jd.ContainsKey("delayValue"))
            {
                protoEntity.DelayValue = int.Parse(jd["delayValue"].ToString());
            }
            else
            {
                protoEntity.DelayValue = 0;
            }
        }
        onComplete?.Invoke(protoEntity);
    }

}
