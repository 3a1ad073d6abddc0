/*
 * Reads the hit-nail course list and tolerates gaps: a missing size is logged and taken as 2, and
 * each absent index key below size is logged and skipped rather than added.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;


public struct RetHitNailListProto
{
    public int Size;
    public List<RetHitNailListProto.CourseItem> CourseList;

    [System.Serializable]
    public struct CourseItem
    {
        public int id;
        public string styleName;
        public bool pass;
        public bool unlock;
        public string jsonUrl;
        public string mp3Url;
    }

    public static void GetEntity(string value, BaseAction<RetHitNailListProto> onComplete)
    {
        RetHitNailListProto info = new RetHitNailListProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);

            // 检查是否有 "size" 键
            if (data.ContainsKey("size"))
            {
                info.Size = int.Parse(data["size"].ToString());
            }
            else
            {
                Debug.LogError("JSON 数据中缺少 'size' 键");
                info.Size = 2; // 默认课程数为 2
            }

            info.CourseList = new List<CourseItem>();
            // CourseList can end up shorter than Size: size 3 with only the keys "0" and "2" gives
            // two courses, the second being entry "2".
            for (int i = 0; i < info.Size; i++)
            {
                // 检查键是否存在
                if (data.ContainsKey(i.ToString()))
                {
                    // Each present entry maps by field name onto CourseItem.
                    CourseItem curriculumItem = JsonMapper.ToObject<CourseItem>(data[i.ToString()].ToJson());
                    info.CourseList.Add(curriculumItem);
                }
                else
                {
                    Debug.LogError($"JSON 数据中缺少课程项 {i} 的数据");
                }
            }
        }

        // The callback runs even for an empty body, with Size 0 and CourseList null.
        if (onComplete != null)
        {
            onComplete(info);
        }
    }

}
