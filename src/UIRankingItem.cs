using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a ranking board: place, VIP mark, nickname, course level and course name (pass-course
/// board only) and score.
/// </summary>
public class UIRankingItem : UIItemBase
{
    [SerializeField] private Text TxtRank;
    [SerializeField] private GameObject ImgVIP;
    [SerializeField] private Text TxtName;
    [SerializeField] private Text TxtCourseLevel;
    [SerializeField] private Text TxtCourseName;
    [SerializeField] private Text TxtScore;

    public void Init(RetRankingUserProto.RankingItem item, int vip)
    {
        TxtRank.SetText(item.rankPosition);
        ImgVIP.SetActive(vip == 1);
        TxtName.SetText(item.name);
        TxtCourseLevel.SetText(item.levelId > 0 ? item.levelId.ToString() : "");
        TxtCourseName.SetText(item.courseName);
        TxtScore.SetText(item.fraction);
    }
}
