/*
 * Fades a full-screen image to opaque black over two seconds and runs the forward action from its
 * open parameters. It then fades back out, runs the backward action and closes itself. The tween
 * is built once, kept alive and left paused, so each open replays it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PridaVia;

public class UIAlienMaskForm : UIFormBase
{
    [SerializeField]
    private Image ImgMask;

    private BaseAction onForward;

    private BaseAction onBackward;

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        // OnRewind fires when the backward play reaches the start, and that calls Backward.
        ImgMask.DOColor(new Color(0, 0, 0, 1), 2)
            .SetAutoKill(false)
            .OnComplete(() =>
            {
                Forward();
            })
            .OnRewind(() =>
            {
                Backward();
            })
            .Pause();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        BaseParams baseParams = UserData as BaseParams;
        if (baseParams != null)
        {
            onForward = baseParams.ActionParam1;
            onBackward = baseParams.ActionParam2;
        }

        ImgMask.DOPlayForward();
    }

    public void Forward()
    {
        ImgMask.DOPlayBackwards();
        onForward?.Invoke();
    }

    public void Backward()
    {
        onBackward?.Invoke();
        GameEntry.UI.CloseUIForm(this);
    }
}
