/*
 * Reads a list of challenges whose entries sit under the keys "0", "1" and so on up to size minus
 * one; an empty body leaves Size 0 and ChallengeList null.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetChallengeProto
{
    public int Size;
    public List<RetChallengeProto.ChallengeItem> ChallengeList;

    [System.Serializable]
    public struct ChallengeItem
    {
        public int id;
        public string results;
        public string name;
        /// <summary>
        /// Nullable, so an entry's fraction can be absent rather than 0.
        /// </summary>
        public int? fraction;
        public string initiator;
        public int initiatorFraction;
    }
    public static void GetEntity(string value, BaseAction<RetChallengeProto> onComplete)
    {
        RetChallengeProto info = new RetChallengeProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            info.Size = int.Parse(data["size"].ToString());
            info.ChallengeList = new List<ChallengeItem>();
            for (int i = 0; i < info.Size; i++)
            {
                ChallengeItem challengeItem = new ChallengeItem();
                // Each entry is turned back into JSON text and mapped by field name onto
                // ChallengeItem; with size 3 the keys "0", "1" and "2" are read.
                challengeItem = JsonMapper.ToObject<ChallengeItem>(data[i.ToString()].ToJson());
                info.ChallengeList.Add(challengeItem);
            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
