/*
 * Parses PK game details for one course and game type: the gameDetail array is read again from its
 * JSON text, and each element is mapped by field name onto PkDetailByTypeItem, with Size taken
 * from the array length.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetGetPkDetailByTypeProto {
    public int Size;
    public int courseType;
    public int gameType;
    public List<RetGetPkDetailByTypeProto.PkDetailByTypeItem> gameDetail;

    [System.Serializable]
    public struct PkDetailByTypeItem {
        public int courseId;
        public int timeUnit;
        public int limit;
        public int musicId;
        public int exerciseCount;
        public string levelName;
        public string musicName;
        public string midiFileUrl;
        public string musicFileUrl;
        public string md5;
        public int gameLevel;
        public int speed;
    }

    public static void GetEntity(string value, BaseAction<RetGetPkDetailByTypeProto> onComplete) {
        RetGetPkDetailByTypeProto info = new RetGetPkDetailByTypeProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            // Both type fields must be JSON numbers, since ToJson keeps quotes around strings and
            // int.Parse rejects them.
            info.gameType = int.Parse(data["gameType"].ToJson());
            info.courseType = int.Parse(data["courseType"].ToJson());
            var gameDetails = JsonMapper.ToObject(data["gameDetail"].ToJson());
            // Size counts the array, so a gameDetail of four elements gives Size 4 and four items
            // in the same order.
            info.Size = gameDetails.Count;
            info.gameDetail = new List<PkDetailByTypeItem>();
            for (int j = 0; j < gameDetails.Count; j++) {
                PkDetailByTypeItem item = new PkDetailByTypeItem();
                item = JsonMapper.ToObject<PkDetailByTypeItem>(gameDetails[j].ToJson());
                info.gameDetail.Add(item);
            }
        }

        // Runs even for an empty body, when Size is 0 and gameDetail is null.
        if (onComplete != null) {
            onComplete(info);
        }
    }
}
