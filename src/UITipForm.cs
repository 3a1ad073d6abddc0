/*
 * Shows a timed tip: OnOpen reads the text, the duration in seconds and a callback from the
 * BaseParams it is given, logs the text, and starts a coroutine that waits, closes this form and
 * then runs the callback.
 */
using System.Collections;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用提示: shows the text of StringParam1, closes after FloatParam1 seconds, then runs
/// ActionParam1.
/// </summary>
public class UITipForm : UIFormBase
{
    [SerializeField] private Text TxtContent;

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // userData must be a BaseParams; anything else makes baseParams null, and the next line
        // then throws.
        BaseParams baseParams = userData as BaseParams;
        TxtContent.SetText(baseParams.StringParam1);
        GameEntry.Log(LogCategory.NORMAL, "tip: " + baseParams.StringParam1);
        StartCoroutine(CloseAfter(baseParams.FloatParam1, baseParams.ActionParam1));
    }

    private IEnumerator CloseAfter(float alive, BaseAction onComplete)
    {
        yield return new WaitForSeconds(alive);
        GameEntry.UI.CloseUIForm(this);
        onComplete?.Invoke();
    }
}
