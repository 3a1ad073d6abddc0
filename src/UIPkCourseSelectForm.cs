/*
 * Shows the first PK menu, with one entry per course type, and routes each choice onward. OnOpen
 * sets the localized titles and shows the rhythm drummer image only for accounts whose
 * ChallengeType is 1. Speed and rhythm open the level form, endurance skips it and opens the
 * course list directly, and close returns to the main form. Each type choice also records the type
 * in the shared cache as CourseLevelId.
 */
using System.Collections.Generic;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIPkCourseSelectForm : UIFormBase
{
    [SerializeField] private Text TxtCourseSelectTitle;
    [SerializeField] private Text TxtSpeedTitle;
    [SerializeField] private Text TxtRhythmTitle;
    [SerializeField] private Text TxtEnduranceTitle;
    [SerializeField] private Text TxtSpeedText;
    [SerializeField] private Text TxtRhythmText;
    [SerializeField] private Text TxtEnduranceText;
    [SerializeField] private GameObject ImgSpeedDrummer;
    [SerializeField] private GameObject ImgRhythmDrummer;
    public List<RetShowGameTypeProto.GameTypeItem> GameTypeList;
    public int CourseType = 2;

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        TxtCourseSelectTitle.SetText(GameEntry.Localization.GetString("PKCourse.PKCourseSelect"));
        TxtSpeedTitle.SetText(GameEntry.Localization.GetString("PKCourse.SpeedTitle"));
        TxtRhythmTitle.SetText(GameEntry.Localization.GetString("PKCourse.RhythmTitle"));
        TxtEnduranceTitle.SetText(GameEntry.Localization.GetString("PKCourse.EnduranceTitle"));
        TxtSpeedText.SetText(GameEntry.Localization.GetString("PKCourse.ToPK"));
        TxtRhythmText.SetText(GameEntry.Localization.GetString("PKCourse.ToPK"));
        TxtEnduranceText.SetText(GameEntry.Localization.GetString("PKCourse.ToPK"));
        if (GameEntry.Data.User.AccountEntity.ChallengeType == 1)
        {
            ImgRhythmDrummer.SetActive(true);
        }
        else
        {
            ImgRhythmDrummer.SetActive(false);
        }
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Cases match GameObject names, so the button objects must carry exactly these names.
        switch (go.name)
        {
            case "BtnSpeed":
                // Only the type is passed here; the level form supplies the level and the title
                // suffix later.
                GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Speed;
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseSelect_Level2,
                    GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt((int)PkCourse.Speed));
                break;
            case "BtnRhythm":
                GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Rhythm;
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseSelect_Level2, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt((int)PkCourse.Rhythm));
                break;
            case "BtnEndurance":
                GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Endurance;
                // Endurance has no level step, so an empty string is passed as the title suffix
                // and the list title is just the endurance title.
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseList,
                    GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
                        .SetInt((int) PkCourse.Endurance).SetString(""));
                break;
            case "BtnClose":
                GameEntry.UI.OpenUIForm(UIFormId.UIMain);
                return;

        }
    }
}
