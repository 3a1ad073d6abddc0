using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 点击难度进入游戏
/// </summary>
public struct RetMusicRankProto
{
    /// <summary> 总长度 </summary>
    public int Size;
    /// <summary> 进度列表 </summary>
    public List<RankItem> RankList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMusicRankProto> onComplete)
    {
        // RankList stays null when the reply is null or empty.
        RetMusicRankProto protoEntity = new RetMusicRankProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.RankList = new List<RankItem>();
            // Entries are keyed "0" to size-1; Size has to match the number of keys sent.
            for (int i = 0; i < protoEntity.Size; i++)
            {
                RankItem item = new RankItem();
                // The field names, including dummy and fraction, must match the server JSON keys.
                item = JsonMapper.ToObject<RankItem>(jd[i.ToString()].ToJson());
                protoEntity.RankList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    /// <summary> 当前难度的历史最高分成绩列表 </summary>
    [System.Serializable]
    public struct RankItem
    {
        /// <summary> 是否是机器人 </summary>
        public bool dummy;
        /// <summary> 名称 </summary>
        public string name;
        /// <summary> 达成率 </summary>
        public int passRate;
        /// <summary> 排名位置 </summary>
        public int rankPosition;
        /// <summary> 玩家ID </summary>
        public int uid;

        public int fraction;
    }
}
