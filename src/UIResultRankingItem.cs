using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a result form's ranking: place, name and score, marked when it is the player's own.
/// </summary>
public class UIResultRankingItem : UIItemBase
{
    [SerializeField] private Text TxtRank;
    [SerializeField] private Text TxtName;
    [SerializeField] private Text TxtScore;
    [SerializeField] private GameObject ImgSelf;

    public void Init(RetMusicRankProto.RankItem item, bool isSelf)
    {
        Show(item.rankPosition, item.name, item.fraction, isSelf);
    }

    /// <summary>
    /// Fills the row; the hit-nail ranking rows come here too.
    /// </summary>
    protected void Show(int rank, string name, int score, bool isSelf)
    {
        TxtRank.SetText(rank);
        TxtName.SetText(name);
        TxtScore.SetText(score);
        ImgSelf.SetActive(isSelf);
    }

    public void SetData(RetRankProto.RankItem item, bool isSelf)
    {
        TxtRank.SetText(item.rankPosition);
        TxtName.SetText(item.userName);
        TxtScore.SetText(item.fraction);
        ImgSelf.SetActive(isSelf);
    }
}
