using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One category of the ranking form: its name, and a mark while it is the chosen category (the
/// first one when the list is built); a click hands the category to the form.
/// </summary>
public class UIRankSelectItem : UIItemBase
{
    [SerializeField] private Text TxtName;
    [SerializeField] private GameObject ImgSelected;

    private RetRankProto.RankProtoItem mItem;
    private Action<RetRankProto.RankProtoItem> mOnClick;

    public void Init(RetRankProto.RankProtoItem item, Action<RetRankProto.RankProtoItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.rankSelectName);
        ImgSelected.SetActive(item.RankSelectId == 0);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.RankSelect, OnRankSelect);
    }

    private void OnRankSelect(object userData)
    {
        ImgSelected.SetActive((userData as BaseParams).IntParam1 == mItem.RankSelectId);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.RankSelect, OnRankSelect);
    }
}
