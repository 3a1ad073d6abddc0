using PridaVia;
using LitJson;
/// <summary>
/// 点击难度进入游戏
/// </summary>
public struct RetMusicInfoPackageProto
{
    /// <summary> 音乐ID </summary>
    public int MusicId;
    /// <summary> 音乐名字 </summary>
    public string MusicName;
    /// <summary> midi地址 </summary>
    public string MidiFileUrl;
    /// <summary> 音乐地址 </summary>
    public string MusicFileUrl;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMusicInfoPackageProto> onComplete)
    {
        // All fields stay default on a null or empty reply.
        RetMusicInfoPackageProto protoEntity = new RetMusicInfoPackageProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);

            // These snake_case keys differ from the camelCase keys MusicItem uses in the list
            // reply.
            protoEntity.MusicId = int.Parse(jd["music_id"].ToString());
            protoEntity.MusicName = jd["music_name"].ToString();
            protoEntity.MidiFileUrl = jd["midi_file_url"].ToString();
            // A missing key throws, so all four keys are required.
            protoEntity.MusicFileUrl = jd["music_file_url"].ToString();
        }

        onComplete?.Invoke(protoEntity);
    }
}
