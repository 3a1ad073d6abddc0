/*
 * Reads a player's game records from an object with a size count and entries under "0" to size
 * minus one, mapping each entry by field name onto GameRecord.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetGameRecordProto
{
    public int Size;
    public List<RetGameRecordProto.GameRecord> RecordList;

    [System.Serializable]
    public struct GameRecord
    {
        public float bpm;
        public int count;
        public int courseId;
        public int fraction;
        public int hits;
        public string musicName;
        public int passRate;
        public int time;
    }

    public static void GetEntity(string value, BaseAction<RetGameRecordProto> onComplete)
    {
        RetGameRecordProto info = new RetGameRecordProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // Unlike the course lists, there is no IsObject check here, so every non-empty reply
            // must carry size.
            info.Size = int.Parse(data["size"].ToString());
            info.RecordList = new List<GameRecord>();
            for (int i = 0; i < info.Size; i++)
            {
                GameRecord record = new GameRecord();
                // With size 2 this reads data["0"] then data["1"], and RecordList keeps that
                // order.
                record = JsonMapper.ToObject<GameRecord>(data[i.ToString()].ToJson());
                info.RecordList.Add(record);
            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
