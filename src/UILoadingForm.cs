/*
 * Shows loading progress as a percentage taken from progress-change events while the form exists.
 * A coroutine can instead count from 0 to 100 on its own, then load the music game scene and move
 * to the game level.
 */
using System.Collections;
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 加载界面逻辑处理模块
/// 负责加载场景，以及加载界面显示逻辑
/// </summary>
public class UILoadingForm : UIFormBase
{
    [Header("进度显示")]
    [SerializeField] private Text TxtProgress;      //加载百分比

    private float progress = 0.0f;

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.OnLoadingProgressChange, OnLoadingProgressChange);
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtProgress = null;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.OnLoadingProgressChange, OnLoadingProgressChange);
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Stops the counting coroutine so that a closed form does not load the scene.
        StopAllCoroutines();
    }

    private void OnLoadingProgressChange(object userData)
    {
        VarFloat sceneProgress = userData as VarFloat;
        // Two decimals, e.g. 37.5 shows "37.50%".
        TxtProgress.SetText(sceneProgress.Value.ToString("f2") + "%");
    }

    /// <summary>
    /// 加载场景进度条
    /// </summary>
    /// <returns></returns>
    private IEnumerator Loading()
    {
        // The <= test includes 100, so 101 frames pass and progress ends at 101 before the scene
        // loads additively and the procedure moves to GameLevel.
        while (progress <= 100.0f)
        {
            yield return new WaitForEndOfFrame();

            TxtProgress.SetText(progress++ + "%");
        }

        SceneManager.LoadSceneAsync(EScene.MusicGame, LoadSceneMode.Additive);
        GameEntry.Procedure.ChangeState(ProcedureState.GameLevel);
    }
}
