/*
 * Turns a JSON reply into a count and a list of contact entries and passes the result to a
 * callback. Entries sit under the string keys "0" to size−1, and each is mapped by field name onto
 * Contactway.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 消息列表
/// </summary>
public struct RetMessageContactwayProto
{
    /// <summary> 长度 </summary>
    public int Size;
    /// <summary> 消息列表 </summary>
    public List<Contactway> ContactwayItemList;

    /// <summary>
    /// 解析协议
    /// </summary>
    /// <param name="value"></param>
    /// <param name="onComplete"></param>
    public static void GetEntity(string value, BaseAction<RetMessageContactwayProto> onComplete)
    {
        // As a struct, a fresh instance has Size 0 and a null list if nothing is parsed.
        RetMessageContactwayProto protoEntity = new RetMessageContactwayProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData jd = JsonMapper.ToObject(value);
            protoEntity.Size = int.Parse(jd["size"].ToString());
            protoEntity.ContactwayItemList = new List<Contactway>();
            // For size 2 the loop reads keys "0" and "1" into list positions 0 and 1.
            for (int i = 0; i < protoEntity.Size; i++)
            {
                Contactway item = new Contactway();
                item = JsonMapper.ToObject<Contactway>(jd[i.ToString()].ToJson());
                protoEntity.ContactwayItemList.Add(item);
            }
        }
        // Runs on every path, including an empty reply.
        onComplete?.Invoke(protoEntity);
    }

    /// <summary> 消息列表 </summary>
    [System.Serializable]
    public struct Contactway
    {
        /// <summary> 类型 </summary>
        public int type;
        /// <summary> 内容 </summary>
        public string contact;
    }
}
