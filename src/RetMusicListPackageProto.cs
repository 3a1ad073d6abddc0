/*
 * Parses a music list reply into a count and MusicItem entries and passes the result to a
 * callback. Entries are keyed "0" to size−1 and mapped onto MusicItem by matching field names.
 * MsgCode is never set here and stays 0.
 */
using PridaVia;
using LitJson;

using System.Collections.Generic;

/// <summary>
/// 进入音乐关卡选曲界面
/// </summary>
public struct RetMusicListPackageProto
{
    /// <summary> 状态码 </summary>
    public int MsgCode;
    /// <summary> 总长度 </summary>
    public int Size;
    /// <summary> 音乐列表 </summary>
    public List<MusicItem> MusicList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMusicListPackageProto> onComplete)
    {
        RetMusicListPackageProto protoEntity = new RetMusicListPackageProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Only an object reply is read. An array or scalar reply leaves Size 0 and MusicList
            // null, the same as an empty reply.
            if (jd.IsObject)
            {
                protoEntity.Size = int.Parse(jd["size"].ToString());
                protoEntity.MusicList = new List<MusicItem>();
                // For size 2 the loop reads keys "0" and "1" in that order, so list order follows
                // the key numbers.
                for (int i = 0; i < protoEntity.Size; i++)
                {
                    MusicItem item = new MusicItem();
                    // Turning the entry back into JSON lets JsonMapper fill the MusicItem fields
                    // by name.
                    item = JsonMapper.ToObject<MusicItem>(jd[i.ToString()].ToJson());
                    protoEntity.MusicList.Add(item);
                }
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    /// <summary> 音乐项 </summary>
    [System.Serializable]
    public struct MusicItem
    {
        /// <summary> midi路径 </summary>
        public string midiFileUrl;
        /// <summary> 音频路径 </summary>
        public string musicFileUrl;
        /// <summary> 音乐ID </summary>
        public int musicId;
        /// <summary> 音乐名称 </summary>
        public string musicName;

        /// <summary>
        /// The fields from here on have no description. Their JSON keys must match these names for
        /// the mapper to fill them.
        /// </summary>
        public int sort;

        public bool unlock;

        public bool pass;

        public int courseId;

        public int courseLevelId;

        public int serialNumber;

        public string cover;

        public string lyricsFileUrl;
    }
}
