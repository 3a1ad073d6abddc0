/*
 * Parses a challenge ranking: the entry count, whether the player is ranked, and the rank rows
 * taken by position from the rankList array, then always calls back.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetChallengeRankProto
{
    public int Size;
    public bool OnRank;
    public List<RetChallengeRankProto.ChallengeRankItem> ChallengeRankList;

    [System.Serializable]
    public struct ChallengeRankItem
    {
        public int fraction;
        public int vip;
        public int userId;
        public int rankPosition;
        public string userName;
    }

    [System.Serializable]
    public struct ChallengeRankProtoItem
    {
        public int RankSelectId;
        public int CourseType;
        public int GameType;
        public int GameLevel;
        public string rankSelectName;
    }


    public static void GetEntity(string value, BaseAction<RetChallengeRankProto> onComplete)
    {
        RetChallengeRankProto info = new RetChallengeRankProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            info.Size = int.Parse(data["size"].ToString());
            // bool.Parse accepts "True" or "False" in any letter case, which is the text a JSON
            // boolean's ToString gives.
            info.OnRank = bool.Parse(data["onRank"].ToString());
            // Without rankList, ChallengeRankList stays null rather than empty while Size still
            // holds the parsed count.
            if (data.ContainsKey("rankList"))
            {
                JsonData rankList = data["rankList"];
                info.ChallengeRankList = new List<ChallengeRankItem>();
                // The row count comes from size: size 3 reads rankList[0] to rankList[2], and any
                // rows beyond size are not read.
                for (int i = 0; i < info.Size; i++)
                {
                    ChallengeRankItem rankItem = new ChallengeRankItem();
                    rankItem = JsonMapper.ToObject<ChallengeRankItem>(rankList[i].ToJson());
                    info.ChallengeRankList.Add(rankItem);
                }
            }

        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
