/*
 * Course level selection screen. On open it localizes every label and requests the user's course
 * levels; the reply then shows or hides one lock image per level. Each level button caches the
 * chosen level id and opens the game list with that level as an int parameter. The top and close
 * buttons open the main form. Lock images change only when the reply arrives, so until then they
 * keep the state set by the prefab or an earlier opening.
 */
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UICourseSelect : UIFormBase, ILoadSprite {
    [SerializeField]
    Text TxtCourseSelectTitle;

    [SerializeField]
    Text TxtInitiation;

    [SerializeField]
    Text TxtPrimary;

    [SerializeField]
    Text TxtMiddle;

    [SerializeField]
    Text TxtHigh;

    /// <summary>
    /// Each level card gets the same textbook-track label.
    /// </summary>
    [SerializeField]
    Text TxtTrackInitiation;

    [SerializeField]
    Text TxtTrackPrimary;

    [SerializeField]
    Text TxtTrackMiddle;

    [SerializeField]
    Text TxtTrackHigh;

    /// <summary>
    /// Lock captions exist only for the primary, middle and high levels; the initiation level has
    /// none.
    /// </summary>
    [SerializeField]
    Text TxtPrimaryLock;

    [SerializeField]
    Text TxtMiddleLock;

    [SerializeField]
    Text TxtHighLock;

    /// <summary>
    /// One lock image per level. It is shown while the server reports that level as locked and
    /// hidden once it is unlocked.
    /// </summary>
    [SerializeField]
    Image ImgLockInitiation;

    [SerializeField]
    Image ImgLockPrimary;

    [SerializeField]
    Image ImgLockMiddle;

    [SerializeField]
    Image ImgLockHigh;

    protected override void OnBeforeDestroy () {
        base.OnBeforeDestroy ();
    }

    protected override void OnOpen (object userData) {
        base.OnOpen (userData);
        // The reply is handled asynchronously in OnCourseLevel, so sending the request before
        // setting the labels does not hold them up.
        GameEntry.Http.SendProto (new CourseLevelProto () { UserId = GameEntry.Data.User.AccountId }, OnCourseLevel);
        TxtCourseSelectTitle.SetText (GameEntry.Localization.GetString ("CourseSelect.CourseSelectTitle"));
        TxtInitiation.SetText (GameEntry.Localization.GetString ("CourseSelect.Initiation"));
        TxtPrimary.SetText (GameEntry.Localization.GetString ("CourseSelect.Primary"));
        TxtMiddle.SetText (GameEntry.Localization.GetString ("CourseSelect.Middle"));
        TxtHigh.SetText (GameEntry.Localization.GetString ("CourseSelect.High"));
        TxtTrackInitiation.SetText (GameEntry.Localization.GetString ("CourseSelect.TextbookTrack"));
        TxtTrackPrimary.SetText (GameEntry.Localization.GetString ("CourseSelect.TextbookTrack"));
        TxtTrackMiddle.SetText (GameEntry.Localization.GetString ("CourseSelect.TextbookTrack"));
        TxtTrackHigh.SetText (GameEntry.Localization.GetString ("CourseSelect.TextbookTrack"));
        TxtPrimaryLock.SetText (GameEntry.Localization.GetString ("CourseSelect.InitiationLock"));
        TxtMiddleLock.SetText (GameEntry.Localization.GetString ("CourseSelect.MiddleLock"));
        TxtHighLock.SetText (GameEntry.Localization.GetString ("CourseSelect.HighLock"));
    }

    /// <summary>
    /// Walks the first proto.Size entries of CourseList and matches each levelId against the four
    /// CourseLevel values. Unknown ids are ignored, and a level missing from the list leaves its
    /// lock image unchanged. Example: an entry with levelId Primary and unlock true hides
    /// ImgLockPrimary.
    /// </summary>
    private void OnCourseLevel (HttpCallBackArgs args) {
        RetValue.Pass (args, (value) => {
            RetCourseLevelProto.GetEntity (value, proto => {
                // If the same level appears more than once, the later entry decides its lock
                // state.
                for (int i = 0; i < proto.Size; i++) {
                    if (proto.CourseList[i].levelId == (int)CourseLevel.Initiation) {
                        if (proto.CourseList[i].unlock) {
                            ImgLockInitiation.gameObject.SetActive (false);
                        } else {
                            ImgLockInitiation.gameObject.SetActive (true);
                        }
                    } else if (proto.CourseList[i].levelId == (int)CourseLevel.Primary) {
                        if (proto.CourseList[i].unlock) {
                            ImgLockPrimary.gameObject.SetActive (false);
                        } else {
                            ImgLockPrimary.gameObject.SetActive (true);
                        }
                    } else if (proto.CourseList[i].levelId == (int)CourseLevel.Middle) {
                        if (proto.CourseList[i].unlock) {
                            ImgLockMiddle.gameObject.SetActive (false);
                        } else {
                            ImgLockMiddle.gameObject.SetActive (true);
                        }
                    } else if (proto.CourseList[i].levelId == (int)CourseLevel.High) {
                        if (proto.CourseList[i].unlock) {
                            ImgLockHigh.gameObject.SetActive (false);
                        } else {
                            ImgLockHigh.gameObject.SetActive (true);
                        }
                    }
                }
            });
        });
    }
    /// <summary>
    /// Each level button writes the level to the cache's CourseLevelId and also passes it as the
    /// int parameter to the game list form.
    /// </summary>
    protected override void OnBtnClick (GameObject go) {
        base.OnBtnClick (go);
        switch (go.name) {
            case "BtnInitiation":
                GameEntry.Data.Cache.CourseLevelId = (int)CourseLevel.Initiation;
                GameEntry.UI.OpenUIForm (UIFormId.UIGameList, GameEntry.Pool.DequeueClassObject<BaseParams> ().Reset ().SetInt ((int)CourseLevel.Initiation));
                break;
            case "BtnPrimary":
                GameEntry.Data.Cache.CourseLevelId = (int)CourseLevel.Primary;
                GameEntry.UI.OpenUIForm (UIFormId.UIGameList, GameEntry.Pool.DequeueClassObject<BaseParams> ().Reset ().SetInt ((int)CourseLevel.Primary));
                break;
            case "BtnMiddle":
                GameEntry.Data.Cache.CourseLevelId = (int)CourseLevel.Middle;
                GameEntry.UI.OpenUIForm (UIFormId.UIGameList, GameEntry.Pool.DequeueClassObject<BaseParams> ().Reset ().SetInt ((int)CourseLevel.Middle));
                break;
            case "BtnHigh":
                GameEntry.Data.Cache.CourseLevelId = (int)CourseLevel.High;
                GameEntry.UI.OpenUIForm (UIFormId.UIGameList, GameEntry.Pool.DequeueClassObject<BaseParams> ().Reset ().SetInt ((int)CourseLevel.High));
                break;
            // "top" and "BtnClose" share one action, which opens the main form without closing
            // this one here.
            case "top":
            case "BtnClose":
                //返回主界面
                GameEntry.UI.OpenUIForm (UIFormId.UIMain);
                break;
        }
    }
}
