/// <summary>
/// One row of the hit-nail result's style ranking, shown as a song ranking row.
/// </summary>
public class UIHitNailResultRankingItem : UIResultRankingItem
{
    public void Init(RetHitNailResultProto.HitNailRankItem item, bool isSelf)
    {
        Show(item.rankPosition, item.name, item.fraction, isSelf);
    }
}
