/*
 * A FAQ row that stores its item and click callback, shows the question, and listens on the common
 * event bus for HelpSelect, lighting its mark only when the event's IntParam1 equals its FAQId.
 * The listener added in Init is removed in OnBeforeDestroy.
 */
using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One question of the help centre, marked while it is the one shown; a click shows it.
/// </summary>
public class UIHelpItem : UIItemBase
{
    [SerializeField] private Text TxtQuestion;
    [SerializeField] private GameObject ImgSelected;

    private RetFindFAQProto.FAQItem mItem;
    private Action<RetFindFAQProto.FAQItem> mOnClick;

    public void Init(RetFindFAQProto.FAQItem item, Action<RetFindFAQProto.FAQItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtQuestion.SetText(item.question);
        ImgSelected.SetActive(false);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.HelpSelect, OnHelpSelect);
    }

    private void OnHelpSelect(object userData)
    {
        // Every item hears each selection, so one dispatch clears the mark on all the others.
        ImgSelected.SetActive((userData as BaseParams).IntParam1 == mItem.FAQId);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.HelpSelect, OnHelpSelect);
    }
}
