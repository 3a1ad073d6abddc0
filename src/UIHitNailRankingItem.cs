using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the hit-nail board: place, VIP mark, nickname, style and score.
/// </summary>
public class UIHitNailRankingItem : UIItemBase
{
    [SerializeField] private Text TxtRank;
    [SerializeField] private GameObject ImgVIP;
    [SerializeField] private Text TxtName;
    [SerializeField] private Text TxtCurriculum;
    [SerializeField] private Text TxtScore;

    public void Init(RetHitNailResultProto.HitNailRankItem item, int vip)
    {
        TxtRank.SetText(item.rankPosition);
        ImgVIP.SetActive(vip == 1);
        TxtName.SetText(item.name);
        TxtCurriculum.SetText(item.curriculumName);
        TxtScore.SetText(item.fraction);
    }
}
