/*
 * Parses a hit-nail ranking: the entry count, whether the player is ranked, and every row of
 * rankList mapped by field name onto HitNailRankItem, then calls back.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetHitNailRankProto
{
    public int Size;
    public bool OnRank;
    public List<RetHitNailRankProto.HitNailRankItem> HitNailRankList;

    [System.Serializable]
    public struct HitNailRankItem
    {
        public int maxCourse;
        public int fraction;
        public int vip;
        public int userId;
        public int rankPosition;
        public string userName;
        public string courseName;
        public string curriculumName;
    }

    [System.Serializable]
    public struct HitNailRankProtoItem
    {
        public int RankSelectId;
        public int Type;
        public string rankSelectName;
        public int CourseName;
    }



    public static void GetEntity(string value, BaseAction<RetHitNailRankProto> onComplete)
    {
        RetHitNailRankProto info = new RetHitNailRankProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            info.Size = int.Parse(data["size"].ToString());
            // bool.Parse accepts the "True" or "False" text that a JSON boolean's ToString gives.
            info.OnRank = bool.Parse(data["onRank"].ToString());
            // rankList must be present here, unlike in the challenge ranking, which checks for the
            // key first.
            JsonData rankList = data["rankList"];
            info.HitNailRankList = new List<HitNailRankItem>();
            // The loop walks rankList itself rather than Size, so a reply with size 10 but three
            // rows yields three items.
            foreach (JsonData item in rankList)
            {
                HitNailRankItem rankItem = new HitNailRankItem();
                rankItem = JsonMapper.ToObject<HitNailRankItem>(item.ToJson());
                info.HitNailRankList.Add(rankItem);
            }
        }
        // An empty body gives Size 0, OnRank false and a null list.
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
