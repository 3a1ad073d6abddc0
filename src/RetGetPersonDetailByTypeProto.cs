/*
 * Parses a two-level listing for one course and game type: an outer list array of levels, each
 * holding a courseDetail array of courses. The outer loop builds one PersonDetailByTypeItem per
 * level, and an inner loop maps each course by field name. Both Size fields come from array
 * lengths, not from a count sent in the reply.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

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
            // gameType and courseType must be JSON numbers, since ToJson of a string keeps its
            // quotes, which int.Parse rejects.
            info.gameType = int.Parse(data["gameType"].ToJson());
            info.courseType = int.Parse(data["courseType"].ToJson());
            // Re-parsing the list's JSON text gives a separate JsonData whose Count is the number
            // of levels, so 3 levels give Size 3.
            var levels = JsonMapper.ToObject(data["list"].ToJson());
            info.Size = levels.Count;
            info.list = new List<PersonDetailByTypeItem>();
            for (int j = 0; j < levels.Count; j++) {
                PersonDetailByTypeItem item = new PersonDetailByTypeItem();
                // Each level must carry level, courseLevelName and courseDetail.
                var levelCourses = JsonMapper.ToObject(levels[j]["courseDetail"].ToJson());
                item.level = int.Parse(levels[j]["level"].ToJson());
                // ToString gives the name without the quotes that ToJson keeps.
                item.courseLevelName = levels[j]["courseLevelName"].ToString();
                // The inner count is the length of the level's courseDetail array.
                item.Size = levelCourses.Count;
                item.courseDetail = new List<courseDetailItem>();
                int q = 0;
                while (q < levelCourses.Count) {
                    courseDetailItem courseDetail = new courseDetailItem();
                    // Each entry of the array maps onto courseLevelId and courseName.
                    courseDetail = JsonMapper.ToObject<courseDetailItem>(levelCourses[q].ToJson());
                    item.courseDetail.Add(courseDetail);
                    q++;
                }
                // Items are added in array order, so list index j matches levels[j].
                info.list.Add(item);
            }
        }

        if (onComplete != null) {
            onComplete(info);
        }
    }
}
