using PridaVia;
using LitJson;

/// <summary>
/// Midi设置
/// </summary>
public struct RetMidiSettingSetProto
{
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMidiSettingSetProto> onComplete)
    {
        // The reply body is ignored; callers receive an empty struct.
        onComplete?.Invoke(new RetMidiSettingSetProto());
    }
}
