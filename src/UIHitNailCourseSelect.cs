using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mode picker for the tapping game: stores the chosen course type in the shared cache, then opens
/// UI_HitNailList.
/// </summary>
public class UIHitNailCourseSelect : UIFormBase,ILoadSprite
{
    [SerializeField]
    private Text TxtCourseSelectTitle;
    [SerializeField]
    private Text TxtEartrain;
    [SerializeField]
    private Text TxtSightread;
    [SerializeField]
    private Button BtnEartrain;
    [SerializeField]
    private Button BtnSightread;

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        TxtCourseSelectTitle.SetText("模式选择");
        TxtEartrain.SetText("练耳模式");
        TxtSightread.SetText("视奏模式");

    }

    /// <summary>
    /// Buttons are told apart by GameObject name, so the scene objects must be named exactly like
    /// these fields.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case nameof(BtnEartrain):
                // The course type must be set before UI_HitNailList opens, since the game form reads it
                // during OnOpen.
                GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType = HitNailCourse.Eartrain;
                GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailList);
                break;
            case nameof(BtnSightread):
                GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType = HitNailCourse.Sightread;
                GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailList);
                break;
            default:
                break;
        }
    }

 }
