using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 战斗结束界面 排行榜
/// </summary>
public struct RetRankingUserProto
{
    /// <summary>
    /// 总长度
    /// </summary>
    public int Size;
    /// <summary> 进度列表 </summary>
    public List<RankingItem> CurrRankingList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetRankingUserProto> onComplete)
    {
        // CurrRankingList stays null when the reply is null or empty.
        RetRankingUserProto protoEntity = new RetRankingUserProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.CurrRankingList = new List<RankingItem>();
            // Entries are read from string keys "0" to size-1.
            for (int i = 0; i < protoEntity.Size; i++)
            {
                RankingItem item = new RankingItem();
                // Mapped by field name; courseName and levelId must match the JSON keys.
                item = JsonMapper.ToObject<RankingItem>(jd[i.ToString()].ToJson());
                protoEntity.CurrRankingList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    [System.Serializable]
    public struct RankingItem
    {
        /// <summary> userid </summary>
        public int uid;
        /// <summary> 名字 </summary>
        public string name;
        /// <summary> 课程名字 </summary>
        public string courseName;
        /// <summary> 课本 </summary>
        public int maxCarnetValue;
        /// <summary> 名次 </summary>
        public int rankPosition;
        /// <summary> 分数 </summary>
        public int fraction;

        /// <summary> 课程ID </summary>
        public int levelId;
    }
}
