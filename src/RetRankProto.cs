using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 进入排行榜
/// </summary>
public struct RetRankProto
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
    public List<RankItem> RankList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetRankProto> onComplete)
    {
        // RankList stays null on a null or empty reply.
        RetRankProto protoEntity = new RetRankProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            // Size here is the caller's own rank, not a list length; the list length comes from
            // rankList.
            protoEntity.Size = int.Parse(jd["size"].ToString());
            // bool.Parse accepts only "True" or "False" text; LitJSON prints a JSON boolean that
            // way, but "1" throws.
            protoEntity.OnRank = bool.Parse(jd["onRank"].ToString());

            // Unlike most replies, this one reads a real JSON array.
            JsonData jdRankList = jd["rankList"];
            protoEntity.RankList = new List<RankItem>();
            // Walks the array elements; an empty array gives an empty list.
            foreach (JsonData jditem in jdRankList)
            {
                RankItem item = new RankItem();
                item = JsonMapper.ToObject<RankItem>(jditem.ToJson());
                protoEntity.RankList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    /// <summary> 当前难度的历史最高分成绩列表 </summary>
    [System.Serializable]
    public struct RankItem
    {
        /// <summary> 最大能力值 </summary>
        public int maxCourse;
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

    /// <summary> 左侧排行榜课本ID列表 </summary>
    [System.Serializable]
    public struct RankProtoItem
    {
        /// <summary> 课本ID </summary>
        public int RankSelectId;
        /// <summary> 课本类型 </summary>
        public int CourseType;
        /// <summary> 游戏类型 </summary>
        public int GameType;
        /// <summary> 游戏等级 </summary>
        public int GameLevel;
        /// <summary> 游戏名字 </summary>
        public string rankSelectName;
    }
}
