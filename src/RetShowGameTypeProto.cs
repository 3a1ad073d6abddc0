/*
 * Parses a game type list reply into a count and GameTypeItem entries and hands the result to a
 * callback. courseType is not filled by this parser, so it stays 0.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 单曲挑战曲库
/// </summary>
public struct RetShowGameTypeProto
{
    /// <summary> 总长度 </summary>
    public int Size;

    /// <summary>微课本ID</summary>
    public int courseType;
    /// <summary> 游戏类型 </summary>
    public List<GameTypeItem> gameTypeList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetShowGameTypeProto> onComplete)
    {
        RetShowGameTypeProto protoEntity = new RetShowGameTypeProto();
        // An empty reply still reaches the callback, with Size 0 and gameTypeList null.
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.gameTypeList = new List<GameTypeItem>();
            // Entries are read by string key: size 2 reads "0" and then "1".
            for (int i = 0; i < protoEntity.Size; i++)
            {
                GameTypeItem item = new GameTypeItem();
                item = JsonMapper.ToObject<GameTypeItem>(jd[i.ToString()].ToJson());
                protoEntity.gameTypeList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    /// <summary>
    /// Public fields let JsonMapper fill gameType and gameTypaName from keys spelled exactly the
    /// same way.
    /// </summary>
    [System.Serializable]
    public struct GameTypeItem
    {
        /// <summary> 游戏类型 </summary>
        public int gameType;
        /// <summary> 游戏名字 </summary>
        public string gameTypaName;
    }
}
