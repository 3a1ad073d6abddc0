/*
 * Reads the exclusive music list from an object with a size count and entries under "0" up to size
 * minus one, each mapped by field name onto ExclusiveMusicItem, then hands the result to the
 * callback.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
public struct RetGetExclusiveMusicProto
{
    public int Size;
    /// <summary>
    /// courseType and gameType are never set by GetEntity and stay 0.
    /// </summary>
    public int courseType;
    public int gameType;
    public List<RetGetExclusiveMusicProto.ExclusiveMusicItem> list;

    [System.Serializable]
    public struct ExclusiveMusicItem
    {
        public int courseId;
        public int level;
        public string courseLevelName;
        public string courseName;
        public string musicName;
        public string midiFileUrl;
        public string musicFileUrl;
        public string img;
        public string md5;
        public string desc;
        public int order;
        public int type;
        public int musicId;
        public string cover;
        public string lyricsFileUrl;
    }

    public static void GetEntity(string value, BaseAction<RetGetExclusiveMusicProto> onComplete)
    {
        RetGetExclusiveMusicProto info = new RetGetExclusiveMusicProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // An empty or non-object body leaves Size 0 and list null.
            if (data.IsObject)
            {
                info.Size = int.Parse(data["size"].ToString());
                info.list = new List<ExclusiveMusicItem>();
                for (int i = 0; i < info.Size; i++)
                {
                    ExclusiveMusicItem musicItem = new ExclusiveMusicItem();
                    // Entry fields absent from the JSON keep their defaults: null for text such as
                    // lyricsFileUrl and 0 for numbers such as order.
                    musicItem = JsonMapper.ToObject<ExclusiveMusicItem>(data[i.ToString()].ToJson());
                    info.list.Add(musicItem);
                }
            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
