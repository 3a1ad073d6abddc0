/*
 * Parses a JSON reply into a count and a list of rank items, then hands the struct to a callback.
 * The reply holds a "size" count and entries keyed "0", "1", up to size−1. Each entry is turned
 * back into JSON and mapped onto HitNailRankItem by field name.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary> 打桩游戏结果 </summary>
public struct RetHitNailResultProto
{
    #region 成员变量
    /// <summary> 总长度 </summary>
    public int Size;
    /// <summary> 进度列表 </summary>
    public List<HitNailRankItem> HitNailRankList;
    #endregion

    #region 公共函数
    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetHitNailResultProto> onComplete)
    {
        RetHitNailResultProto protoEntity = new RetHitNailResultProto();
        // On a null or empty reply the callback still fires, with Size 0 and a null list.
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.HitNailRankList = new List<HitNailRankItem>();
            // Size drives the loop: for size 3 it reads keys "0", "1" and "2", and ignores any
            // other keys.
            for (int i = 0; i < protoEntity.Size; i++)
            {
                HitNailRankItem item = new HitNailRankItem();
                // Turning the entry back into JSON lets JsonMapper fill the public fields whose
                // names match the JSON keys.
                item = JsonMapper.ToObject<HitNailRankItem>(jd[i.ToString()].ToJson());
                protoEntity.HitNailRankList.Add(item);
            }
        }
        onComplete?.Invoke(protoEntity);
    }
    #endregion

    #region 内部类
    /// <summary> 打桩排行项 </summary>
    [System.Serializable]
    public struct HitNailRankItem
    {
        /// <summary>
        /// These field names must match the JSON keys exactly, or the mapper leaves them at their
        /// defaults.
        /// </summary>
        public int uid;
        public string name;
        public int maxCarnetValue;
        public int rankPosition;
        public int fraction;

        public int levelId;
        public string curriculumName;
    }
    #endregion
}
