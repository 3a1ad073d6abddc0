using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 全部曲库
/// </summary>
public struct RetSingleListProto
{
    /// <summary> 总长度 </summary>
    public int Size;
    /// <summary> 进度列表 </summary>
    public List<SingleListItem> RankList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetSingleListProto> onComplete)
    {
        // RankList stays null on a null or empty reply.
        RetSingleListProto protoEntity = new RetSingleListProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.RankList = new List<SingleListItem>();
            // Entries are read from keys "0" to size-1; a gap throws.
            for (int i = 0; i < protoEntity.Size; i++)
            {
                SingleListItem item = new SingleListItem();
                // Mapped by field name; refId and type need to be integers in the JSON.
                item = JsonMapper.ToObject<SingleListItem>(jd[i.ToString()].ToJson());
                protoEntity.RankList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }

    [System.Serializable]
    public struct SingleListItem
    {
        /// <summary> 课本难度 </summary>
        public int courseLevel;
        /// <summary> 课本名称 </summary>
        public string courseName;
        /// <summary> 音乐名称 </summary>
        public string musicName;

        public string courseTypeName;
        /// <summary> RefId </summary>
        public int refId;
        /// <summary> 类型 </summary>
        public int type;
    }

}
