/*
 * Parses a package's course list from a JSON object that holds a size and entries under the keys
 * "0", "1" and so on, mapping each by field name onto CourseItem before calling back.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetCourseListPackageProto
{
    public int MsgCode;
    public int Size;
    public List<RetCourseListPackageProto.CourseItem> CourseList;
    [System.Serializable]
    public struct CourseItem
    {
        public int courseLevelId;
        public string courseName;
        public int serialNumber;
        public int courseId;
        public bool canPlay;
        public bool unlock;
    }
    public static void GetEntity(string value, BaseAction<RetCourseListPackageProto> onComplete)
    {
        RetCourseListPackageProto info = new RetCourseListPackageProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // Only an object body is parsed; anything else leaves Size 0 and CourseList null.
            if (data.IsObject)
            {
                info.Size = int.Parse(data["size"].ToString());
                info.CourseList = new List<CourseItem>();
                for (int i = 0; i < info.Size; i++)
                {
                    CourseItem courseItem = new CourseItem();
                    // Fields missing from an entry keep their defaults, for example false for
                    // canPlay and unlock.
                    courseItem = JsonMapper.ToObject<CourseItem>(data[i.ToString()].ToJson());
                    info.CourseList.Add(courseItem);
                }
            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
