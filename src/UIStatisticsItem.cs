using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the practice records: the song, hits, practice time, times played and best pass rate.
/// </summary>
public class UIStatisticsItem : UIItemBase
{
    [SerializeField] private Text TxtMode;
    [SerializeField] private Text TxtHits;
    [SerializeField] private Text TxtTime;
    [SerializeField] private Text TxtCount;
    [SerializeField] private Text TxtPassRate;

    public void Init(RetGameRecordProto.GameRecord record, int index)
    {
        TxtMode.SetText(record.musicName);
        TxtHits.SetText(record.hits);
        TxtTime.SetText(TimeUtil.ToTimeString(record.time));
        TxtCount.SetText(record.count);
        TxtPassRate.SetText(record.passRate + "%");
    }
}
