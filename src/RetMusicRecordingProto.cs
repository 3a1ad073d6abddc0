using PridaVia;

/// <summary>
/// 结束页面
/// </summary>
public struct RetMusicRecordingProto
{
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMusicRecordingProto> onComplete)
    {
        // Only the callback matters; nothing is parsed from the reply, even when it has content.
        RetMusicRecordingProto protoEntity = new RetMusicRecordingProto();
        if (!string.IsNullOrEmpty(value))
        {
        }
        onComplete?.Invoke(protoEntity);
    }
}
