/*
 * Shows a tip chosen from the FlappyBird data table by the current play time; From() fades the
 * group in from alpha 0 over 1.5 seconds, then a second fade takes it to 0 and closes the form.
 */
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGameTip : UIFormBase
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private Text TxtTip;

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        TxtTip.SetText(GameEntry.DataTable.DataTableManager.FlappyBird.GetTipDesc(GameEntry.Data.Cache.CurrPlayTime,out var remainTime));
        group.DOFade(0,1.5f).From().OnComplete(() =>
        {
            group.DOFade(0, 1.5f).OnComplete(() =>
            {
                GameEntry.UI.CloseUIForm(this);
            });
        });
    }
}
