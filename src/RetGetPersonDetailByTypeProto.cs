using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Personal progress grouped by level, with course entries inside each level object.
/// </summary>
public struct RetGetPersonDetailByTypeProto {
    public int Size;
    public int courseType;
    public int gameType;
    public List<RetGetPersonDetailByTypeProto.PersonDetailByTypeItem> list;

    [System.Serializable]
    public struct PersonDetailByTypeItem {
        public int Size;
        public int level;
        public string courseLevelName;
        public List<RetGetPersonDetailByTypeProto.courseDetailItem> courseDetail;
    }

    [System.Serializable]
    public struct courseDetailItem {
        public int courseLevelId;
        public string courseName;
    }

    public static void GetEntity(string value, BaseAction<RetGetPersonDetailByTypeProto> onComplete) {
        RetGetPersonDetailByTypeProto info = new RetGetPersonDetailByTypeProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            // ToJson keeps the quotes on string values, so these fields must come as JSON numbers
            // for int.Parse to work.
            info.gameType = int.Parse(data["gameType"].ToJson());
            info.courseType = int.Parse(data["courseType"].ToJson());
            var courseDetails = JsonMapper.ToObject(data["list"].ToJson());
            info.Size = courseDetails.Count;
            info.list = new List<PersonDetailByTypeItem>();
            for (int j = 0; j < courseDetails.Count; j++) {
                PersonDetailByTypeItem item = new PersonDetailByTypeItem();
                var data1 = JsonMapper.ToObject(courseDetails[j]["courseDetail"].ToJson());
                item.level = int.Parse(courseDetails[j]["level"].ToJson());
                // ToString gives the name without the quotes that ToJson keeps.
                item.courseLevelName = courseDetails[j]["courseLevelName"].ToString();
                // The inner count is the length of the level's courseDetail array.
                item.Size = data1.Count;
                item.courseDetail = new List<courseDetailItem>();
                int q = 0;
                while (q < data1.Count) {
                    courseDetailItem courseDetail = new courseDetailItem();
                    // Each entry of the array maps onto courseLevelId and courseName.
                    courseDetail = JsonMapper.ToObject<courseDetailItem>(data1[q].ToJson());
                    item.courseDetail.Add(courseDetail);
                    q++;
                }
                info.list.Add(item);
            }
        }

        if (onComplete != null) {
            onComplete(info);
        }
    }
}
