using System;
using System.Collections.Generic;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab of a ranking category: its name, and a mark while it is the chosen tab (the first one
/// when the row is built); a click hands the form its tab number, category and GameLevel.
/// </summary>
public class UIRankTabItem : UIItemBase
{
    [SerializeField] private Text TxtName;
    [SerializeField] private GameObject ImgSelected;

    private int mTabIndex;
    private int mGroupIndex;
    private int mGameLevel;
    private bool mIsSingle;
    private Action<List<int>, bool> mOnClick;

    public void Init(int tabIndex, int groupIndex, string text, int gameLevel, bool isSingle, Action<List<int>, bool> onClick)
    {
        mTabIndex = tabIndex;
        mGroupIndex = groupIndex;
        mGameLevel = gameLevel;
        mIsSingle = isSingle;
        mOnClick = onClick;
        TxtName.SetText(text);
        ImgSelected.SetActive(tabIndex == 1);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.RankTabSelect, OnRankTabSelect);
    }

    private void OnRankTabSelect(object userData)
    {
        ImgSelected.SetActive((userData as BaseParams).IntParam1 == mTabIndex);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(new List<int> { mTabIndex, mGroupIndex, mGameLevel }, mIsSingle);
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.RankTabSelect, OnRankTabSelect);
    }
}
