/*
 * Reads course levels, each a level id with an unlock flag, from a JSON object whose entries sit
 * under the keys "0" up to size minus one.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;


public struct RetCourseLevelProto
{
    public int Size;
    public List<RetCourseLevelProto.MusicItem> CourseList;

    [System.Serializable]
    public struct MusicItem
    {
        public int levelId;
        public bool unlock;
    }
    public static void GetEntity(string value, BaseAction<RetCourseLevelProto> onComplete)
    {
        RetCourseLevelProto info = new RetCourseLevelProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // A body that is not a JSON object, such as an array, leaves Size 0 and CourseList
            // null, yet the callback still runs.
            if (data.IsObject)
            {
                info.Size = int.Parse(data["size"].ToString());
                info.CourseList = new List<MusicItem>();
                for (int i = 0; i < info.Size; i++)
                {
                    MusicItem musicItem = new MusicItem();
                    // With size 2 this maps the entries under "0" and "1", in that order.
                    musicItem = JsonMapper.ToObject<MusicItem>(data[i.ToString()].ToJson());
                    info.CourseList.Add(musicItem);
                }
            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
