/*
 * Lists the PK courses of one type (speed, rhythm or endurance) fetched from the server, and
 * starts a course when its item is clicked. OnOpen reads the type, a title suffix and a level from
 * BaseParams and stores the level in the shared CurrentPkData cache. It then sets the title and
 * requests the list, and the reply callback rebuilds ContainerCourse from the UIPkCourseItem
 * prefab. OnCourseClick fills the shared cache with the chosen course and either opens the
 * challenge QR form or goes straight to game loading.
 */
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIPkCourseListForm : UIFormBase
{
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Transform ContainerCourse;
    [SerializeField] private Sprite[] Sprites;
    [SerializeField] private Sprite[] Icon;
    [SerializeField] private ScrollRect courseScrollRect;
    [SerializeField] private LayoutGroup layoutGroup;

    private BaseParams baseParams;
    private PkCourse pkCourseType;
    /// <summary>
    /// Sent as CourseType in every GetPkDetailByTypeProto request.
    /// </summary>
    private int CourseType = 2;

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        var param = userData as BaseParams;
        pkCourseType= (PkCourse)param.IntParam1;
        var gameName = param.StringParam1;
        // Stored before the Header check, so the level reaches the cache even when the form
        // returns early. UpdateCourseList then reads it back from the cache rather than from
        // param.
        GameEntry.Data.Cache.CurrentPkData.GameLevel= param.IntParam2;
        if (pkCourseType == PkCourse.Header)
            return;

        if (pkCourseType == PkCourse.Speed)
        {
            // gameName is appended as is: the level form passes "-" plus a level name, while the
            // endurance button passes an empty string.
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.SpeedTitle") + gameName);
        }
        else if (pkCourseType == PkCourse.Rhythm)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.RhythmTitle") + gameName);
        }
        else if (pkCourseType == PkCourse.Endurance)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.EnduranceTitle") + gameName);
        }
        UpdateCourseList();
    }

    private void UpdateCourseList()
    {
        
        GameEntry.Http.SendProto(new GetPkDetailByTypeProto()
        {
            CourseType=CourseType,
            GameType = (int)pkCourseType,
            GameLevel=GameEntry.Data.Cache.CurrentPkData.GameLevel
        }, OnGetPkDetailByType);
    }

    private void OnGetPkDetailByType(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetGetPkDetailByTypeProto.GetEntity(value, proto =>
            {
                // Both branches clear the old items first, so an empty reply leaves the container
                // empty rather than still showing an earlier list.
                if (proto.Size > 0)
                {
                    RemoveAllChild(ContainerCourse);
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIPkCourseItem",
                        go =>
                        {
                            if (go == null)
                            {
                                GameEntry.LogError("item UIPkCourseItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                return;
                            }
                            // The loop counts gameDetail entries. Each item gets its index and the
                            // type as an int, and reports clicks back to OnCourseClick.
                            for (int i = 0; i < proto.gameDetail.Count; i++)
                            {
                                var itemGo = Instantiate(go);
                                itemGo.transform.SetParent(ContainerCourse);
                                itemGo.transform.localScale = Vector3.one;
                                itemGo.GetComponent<UIPkCourseItem>().Init(proto.gameDetail[i],OnCourseClick,(int)pkCourseType,i);
                            }
                        });
                }
                else
                {
                    RemoveAllChild(ContainerCourse);
                }
            });
        });
    }

    private void OnCourseClick(RetGetPkDetailByTypeProto.PkDetailByTypeItem item)
    {
        // PlayingGame is set further down when loading starts, so later clicks are ignored until
        // something else clears it.
        if (GameEntry.Data.Cache.PlayingGame)
        {
            return;
        }
        GameEntry.Data.Cache.CurrentPkData.Reset();
        GameEntry.Data.Cache.CurrCourseType = Course.CourseTypePk;
        GameEntry.Data.Cache.MusicId = item.musicId;
        // The item's timeUnit becomes TotalScore for speed, and its speed becomes GameLevel for
        // endurance; rhythm uses neither.
        if (pkCourseType == PkCourse.Speed)
        {
            GameEntry.Data.Cache.CurrentPkData.TotalScore = item.timeUnit;
        }
        else if (pkCourseType == PkCourse.Endurance)
        {
            GameEntry.Data.Cache.CurrentPkData.GameLevel = item.speed;
        }

        GameEntry.Data.Cache.CourseId = item.courseId;
        GameEntry.Data.Cache.MusicName = item.musicName;
        // With ChallengeType 1, speed and rhythm are remapped to PkSpeed and PkRhythm. Their file
        // URLs are cached for the QR challenge form and ChallengeId is reset to 0. Endurance, and
        // every other account, goes straight to loading with the URLs passed in BaseParams.
        if (GameEntry.Data.User.AccountEntity.ChallengeType == 1 && pkCourseType != PkCourse.Endurance)
        {
            if (pkCourseType == PkCourse.Speed)
            {
                GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkSpeed;
            }
            else if (pkCourseType == PkCourse.Rhythm)
            {
                GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkRhythm;
            }
            GameEntry.Data.Cache.MidiFileUrl = item.midiFileUrl;
            GameEntry.Data.Cache.MusicFileUrl = item.musicFileUrl;
            GameEntry.Data.Cache.ChallengeId = 0;
            GameEntry.UI.OpenUIForm(UIFormId.UI_ChallengeQRCode);
        }
        else
        {
            GameEntry.Data.Cache.PlayingGame = true;
            GameEntry.Data.Cache.CurrentPkData.PkCourseType = pkCourseType;
            GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading,GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(item.midiFileUrl,item.musicFileUrl));
        }
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
    }
}
