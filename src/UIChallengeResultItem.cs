using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One challenge of the history: initiator, challenger, result and both scores ("-" while the
/// challenger has not played); a click hands the challenge to the form.
/// </summary>
public class UIChallengeResultItem : UIItemBase
{
    [SerializeField] private Text TxtInitiator;
    [SerializeField] private Text TxtChallenger;
    [SerializeField] private Text TxtResult;
    [SerializeField] private Text TxtFraction;

    private RetChallengeProto.ChallengeItem mItem;
    private Action<RetChallengeProto.ChallengeItem> mOnClick;

    public void Init(RetChallengeProto.ChallengeItem item, Action<RetChallengeProto.ChallengeItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtInitiator.SetText(item.initiator);
        TxtChallenger.SetText(item.name);
        TxtResult.SetText(item.results);
        TxtFraction.SetText(item.initiatorFraction + ":" + (item.fraction.HasValue ? item.fraction.Value.ToString() : "-"));
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
