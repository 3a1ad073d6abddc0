using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 进入排行榜
/// </summary>
public struct RetRankSingleProto
{
    /// <summary>
    /// 个人排名
    /// </summary>
    public int Size;
    /// <summary>
    /// 是否上榜
    /// </summary>
    public bool OnRank;
    /// <summary>
    /// 进度列表
    /// </summary>
    public List<RankSingleItem> RankList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetRankSingleProto> onComplete)
    {
        // RankList stays null on a null or empty reply.
        RetRankSingleProto protoEntity = new RetRankSingleProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Size is the caller's own rank; rankList alone sets how many items there are.
            protoEntity.Size = int.Parse(jd["size"].ToString());
            // Needs a value that prints as "True" or "False"; anything else throws.
            protoEntity.OnRank = bool.Parse(jd["onRank"].ToString());
            JsonData jdRankList = jd["rankList"];
            protoEntity.RankList = new List<RankSingleItem>();
            // Iterates the rankList array; an empty array gives an empty list.
            foreach (JsonData jditem in jdRankList)
            {
                RankSingleItem item = new RankSingleItem();
                item = JsonMapper.ToObject<RankSingleItem>(jditem.ToJson());
                protoEntity.RankList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    [System.Serializable]
    public struct RankSingleItem
    {
        /// <summary> 课程ID </summary>
        public int courseId;
        /// <summary> 评分 </summary>
        public int fraction;
        /// <summary> VIP标识 </summary>
        public int vip;
        /// <summary> 用户id </summary>
        public int userId;
        /// <summary> 排名 </summary>
        public int rankPosition;
        /// <summary> 用户名字 </summary>
        public string userName;
        /// <summary> 课本 </summary>
        public string courseName;
    }
}
