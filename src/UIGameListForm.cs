/*
 * Shows the course list for one course level and the songs of the selected course, and starts a
 * game when a song is picked. OnOpen reads the level from its BaseParams, localizes labels,
 * subscribes to the refresh event and asks the server for courses. The course response rebuilds
 * the course items when they changed and selects a course, which in turn requests its songs. The
 * song response rebuilds the song items and resizes the scroll content. The tab and mode buttons
 * feed musicType and GameEntry.Data.Cache.Mode, which OnSongClick later copies into the cache
 * before opening the loading form.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TooSimpleFramework.UI;
using PridaVia;

public class UIGameListForm : UIFormBase
{
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Text TxtGameListTitle;
    [SerializeField] private Transform ContainerCourse;
    [SerializeField] private Transform ContainerSong;
    /// <summary>
    /// Local x positions of ContainerSong that centering snaps to; FindClosestPos scans it and
    /// SetCenterChild indexes it directly, so the index passed there must be below its Count.
    /// </summary>
    private List<float> childPos = new List<float>();
    [SerializeField] private Sprite ImgBasic;
    [SerializeField] private Sprite ImgBasicSelected;
    [SerializeField] private Sprite ImgPractice;
    [SerializeField] private Sprite ImgPracticeSelected;
    [SerializeField] private Sprite ImgSelected;
    [SerializeField] private Sprite ImgUnselected;
    [SerializeField] private Button BtnBasic;
    [SerializeField] private Button BtnPractice;
    [SerializeField] private Button BtnGameMode;
    [SerializeField] private Button BtnSpectrumMode;
    [SerializeField] private Button BtnKingMode;
    [SerializeField] private ScrollRect songScrollRect;
    [SerializeField] private LayoutGroup layoutGroup;

    private BaseParams baseParams;
    /// <summary>
    /// Taken from IntParam1 in OnOpen and sent as CourseLevelId with both the course and the music
    /// requests.
    /// </summary>
    private CourseLevel courseLevel;
    /// <summary>
    /// The Basic/Practice tab choice; sent as Type in every music request and copied to the cache
    /// as CurrGameType on song click.
    /// </summary>
    private MusicType musicType;
    /// <summary>
    /// The selected course, kept so the tab buttons can re-request songs for it without a course
    /// click.
    /// </summary>
    private int courseId;
    /// <summary>
    /// Copied from the selected course item; OnSongClick refuses every song of a course where it is
    /// false.
    /// </summary>
    private bool canPlay;
    
    /// <summary>
    /// 关卡列表
    /// </summary>
    public List<RetCourseListPackageProto.CourseItem> CourseList;
    
    /// <summary>
    /// 音乐列表
    /// </summary>
    public List<RetMusicListPackageProto.MusicItem> MusicList;
    
    #region 滚动视图的居中
    /// <summary>
    /// Used as the Lerp factor scaled by frame time: at 40 and a 0.016 s frame, t = 0.64, so each
    /// frame closes 64% of the remaining gap; past 0.025 s, t exceeds 1 and Mathf.Lerp clamps it,
    /// so the container jumps straight to the target.
    /// </summary>
    public float centerSpeed = 40f;
    /// <summary>
    /// While false, Update leaves the container where the drag put it; OnDrag clears it and
    /// OnEndDrag sets it again.
    /// </summary>
    public bool centering = true;

    //目标位置
    private float targetPos;


    //当前中间的child
    public int curCenterChildIndex;
    /// <summary>
    /// Returns null rather than throwing when the index is -1 or past the current child count, e.g.
    /// after the song list was rebuilt shorter.
    /// </summary>
    public GameObject curCenterChildItem
    { get
      {
            GameObject child = null;
            if(ContainerSong!=null&&curCenterChildIndex>=0&&curCenterChildIndex< ContainerSong.childCount)
            {
                child= ContainerSong.GetChild(curCenterChildIndex).gameObject;
            }
            return child;
      } 
    }

    
    #endregion


    /// <summary>
    /// Removes the refresh listener so a later OnRefreshMyNoteSong does not call into a destroyed
    /// form.
    /// </summary>
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.OnRefreshMyNoteSong, OnUpdateCourse);
    }

    /// <summary>
    /// 打开窗口
    /// </summary>
    /// <param name="userData"></param>
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        // userData must be a BaseParams whose IntParam1 holds a CourseLevel value; the next line
        // reads it without a null check.
        baseParams = userData as BaseParams;

        courseLevel = (CourseLevel)baseParams.IntParam1;

        TxtGameListTitle.SetText(GameEntry.Localization.GetString("GameList.Title"), false);

        Text textBasic = BtnBasic.GetComponentInChildren<Text>();
        Text textPractice = BtnPractice.GetComponentInChildren<Text>();
        Text textGameMode = BtnGameMode.GetComponentInChildren<Text>();
        Text textSpectrumMode = BtnSpectrumMode.GetComponentInChildren<Text>();
        Text textKingMode = BtnKingMode.GetComponentInChildren<Text>();
        // The five labels are set only when these four text lookups all succeed.
        if (textBasic != null && textPractice != null && textGameMode != null && textSpectrumMode != null)
        {
            textBasic.text = GameEntry.Localization.GetString("GameList.ButtonBasic");
            textPractice.text = GameEntry.Localization.GetString("GameList.ButtonPractice");
            textGameMode.text = GameEntry.Localization.GetString("GameList.ButtonGameMode");
            textSpectrumMode.text = GameEntry.Localization.GetString("GameList.ButtonSpectrumMode");
            textKingMode.text = GameEntry.Localization.GetString("GameList.ButtonKingMode");
        }

        // With no level, the form stops here: no title, no refresh listener, no request and no
        // quick-login restriction.
        if (courseLevel == CourseLevel.None)
        {
            return;
        }
        if (courseLevel == CourseLevel.Initiation)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("GameList.TextbookTrackInitiation"), false);
        }
        else if (courseLevel == CourseLevel.Primary)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("GameList.TextbookTrackPrimary"), false);
        }
        else if (courseLevel == CourseLevel.Middle)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("GameList.TextbookTrackMiddle"), false);
        }
        else if (courseLevel == CourseLevel.High)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("GameList.TextbookTrackHigh"), false);
        }

        // Another screen can raise OnRefreshMyNoteSong to make this one refetch the lesson list. The
        // listener is removed in OnBeforeDestroy, and before it is added again on the next open.
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.OnRefreshMyNoteSong, OnUpdateCourse);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.OnRefreshMyNoteSong, OnUpdateCourse);
        
        // Starts the chain course list, then selected course, then song list.
        UpdateCourseList();

        //如果是快速登陆的普通教师账号，只能使用固定模式
        if (GameEntry.Data.Cache.IsQuickLogin)
        {
            // Game and spectrum buttons are hidden and the mode forced to spectrum; the king
            // button stays available.
            BtnGameMode.gameObject.SetActive(false);
            BtnSpectrumMode.gameObject.SetActive(false);

            GameEntry.Data.Cache.Mode = MusicMode.SpectrumMode;
        }
    }

    private void OnUpdateCourse(object userData)
    {
        UpdateCourseList();
    }

    private void UpdateCourseList()
    {
        // When IsReturn is true the previous tab choice and its sprites are kept; otherwise the
        // tab resets to Basic before the courses load.
        if (GameEntry.Data.Cache.IsReturn == false)
        {
            musicType = MusicType.Basic;
            BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
            BtnPractice.GetComponent<Image>().sprite = ImgPractice;
        }

        // The reply arrives in OnCourseListPackage.
        GameEntry.Http.SendProto(new CourseListProto
        {
            UserId = GameEntry.Data.User.AccountId,
            CourseLevelId = (int)courseLevel
        }, OnCourseListPackage);
    }
    
    /// <summary>
    /// 更新音乐列表
    /// </summary>
    /// <param name="CourseId"></param>
    private void UpdateMusicList(int CourseId)
    {
        GameEntry.Http.SendProto(new MusicListProto
        {
            UserId = GameEntry.Data.User.AccountId,
            Type = (int)musicType,
            CourseId = CourseId,
            CourseLevelId=(int)courseLevel
        }, OnMusicListPackage);
    }
    
    /// <summary>
    /// 关卡列表响应
    /// </summary>
    /// <param name="args"></param>
    private void OnCourseListPackage(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetCourseListPackageProto.GetEntity(value, (proto) =>
            {
                // A non-empty reply loads the item prefab; an empty one clears list and items and
                // shows a tip.
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UICourseItem", (go) =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item UICourseItem"+ GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }

                        // Decides whether the existing course items can be reused; any difference
                        // in count or in one of the six compared fields of any item rebuilds them
                        // all, e.g. same five courses with one unlock flag changed.
                        bool is_update = false;

                        if (proto.CourseList.Count != CourseList.Count)
                        {
                            is_update = true;
                        }
                        else
                        {
                            for(int i = 0; i < proto.CourseList.Count; i++)
                            {
                                if(CourseList[i].courseLevelId!=proto.CourseList[i].courseLevelId||
                                   CourseList[i].courseName.CompareTo(proto.CourseList[i].courseName)!=0 ||
                                   CourseList[i].serialNumber!=proto.CourseList[i].serialNumber ||
                                   CourseList[i].courseId!=proto.CourseList[i].courseId ||
                                   CourseList[i].canPlay != proto.CourseList[i].canPlay ||
                                   CourseList[i].unlock != proto.CourseList[i].unlock)
                                {
                                    is_update = true;
                                }
                            }
                        }

                        // Replaced before the loop, so later comparisons run against this reply.
                        CourseList = proto.CourseList;
                        int selectIndex = 0;

                        if (is_update)
                        {
                            // Old items go only when rebuilding; otherwise the existing ones stay
                            // and only the selection below runs.
                            RemoveAllChild(ContainerCourse);
                        }

                        for (int i = 0; i < proto.CourseList.Count; i++)
                        {
                            if (is_update)
                            {
                                var itemGo = Instantiate(go);
                                itemGo.transform.SetParent(ContainerCourse);
                                itemGo.transform.localScale = Vector3.one;
                                itemGo.GetComponent<UICourseItem>().Init(proto.CourseList[i], OnCourseClick);
                            }

                            // A cached CourseId above zero reselects that course: with cache id 12
                            // and list ids [10, 11, 12], selectIndex becomes 2. If no id matches,
                            // the first course is selected.
                            if (GameEntry.Data.Cache.CourseId > 0)
                            {
                                if (proto.CourseList[i].courseId == GameEntry.Data.Cache.CourseId)
                                {
                                    selectIndex = i;//选中上次玩的关卡
                                }
                            }
                        }

                        if(proto.CourseList.Count> selectIndex)
                        {
                            // Selects without resetting IsReturn or the tab, unlike OnCourseClick.
                            LoadCourseData(proto.CourseList[selectIndex]);
                        }
                    });
                }
                else
                {
                    CourseList.Clear();
                    RemoveAllChild(ContainerCourse);

                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameList.DataUnvalid"), 1, null);
                }
            });
        }, null);
    }
    
    /// <summary>
    /// 歌曲点击事件
    /// </summary>
    /// <param name="item"></param>
    private void OnSongClick(RetMusicListPackageProto.MusicItem item)
    {
        // Checks run in order course lock, song lock, game already starting, each returning before
        // any cache write.
        if (!canPlay)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameList.NotUnlocked"), 1, null);
            return;
        }
        if (!item.unlock)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameList.SongNotUnlocked"), 1, null);
            return;
        }

        // Blocks a second launch; the flag is set further down before the loading form opens, and
        // OnCourseClick also ignores clicks while it is set.
        if (GameEntry.Data.Cache.PlayingGame)
        {
            return;
        }

        GameEntry.Data.Cache.CurrCourseType = Course.CourseTypeCustomsClearance;
        GameEntry.Data.Cache.CurrGameType = musicType;
        GameEntry.Data.Cache.MusicId = item.musicId;
        GameEntry.Data.Cache.CourseLevelId = (int)courseLevel;
        GameEntry.Data.Cache.MusicName = item.musicName;

        GameEntry.Data.Cache.CurrentNormalModeData.Reset();

        // In game and king modes these other forms are hidden before loading starts.
        if (GameEntry.Data.Cache.Mode == MusicMode.GameMode || GameEntry.Data.Cache.Mode == MusicMode.KingMode)
        {
            GameEntry.UI.HideUIForm(UIFormId.UIChoseRoleForm);
            GameEntry.UI.HideUIForm(UIFormId.UICourseSelect);
            GameEntry.UI.HideUIForm(UIFormId.UIDeductForm);
        }

        GameEntry.Data.Cache.PlayingGame = true;
        // The pooled params carry the MIDI URL as the first string and the music file URL as the
        // second to the loading form.
        BaseParams gameParams = GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(item.midiFileUrl, item.musicFileUrl, null, null, null);
        GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading, gameParams);
    }

    /// <summary>
    /// Shared selection step for the automatic pick after the course list loads: stores the course,
    /// requests its songs and broadcasts CourseSelect.
    /// </summary>
    private void LoadCourseData(RetCourseListPackageProto.CourseItem item)
    {
        canPlay = item.canPlay;
        courseId = item.courseId;
        GameEntry.Data.Cache.CourseId = courseId;
        UpdateMusicList(item.courseId);

        BaseParams gameParams = GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(item.courseId, 0, 0, 0, 0);
        // Listeners receive the course id as the first int parameter.
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.CourseSelect, gameParams);
    }
    
    /// <summary>
    /// 关卡点击事件
    /// </summary>
    /// <param name="item"></param>
    private void OnCourseClick(RetCourseListPackageProto.CourseItem item)
    {
        if (GameEntry.Data.Cache.PlayingGame)
        {
            return;
        }

        // Clearing IsReturn makes the next UpdateCourseList reset the tab to Basic.
        GameEntry.Data.Cache.IsReturn = false;

        // A manual course click always returns to the Basic tab before requesting songs.
        musicType = MusicType.Basic;
        BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
        BtnPractice.GetComponent<Image>().sprite = ImgPractice;

        canPlay = item.canPlay;
        courseId = item.courseId;
        GameEntry.Data.Cache.CourseId = courseId;
        UpdateMusicList(item.courseId);

        BaseParams gameParams = GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(item.courseId, 0, 0, 0, 0);
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.CourseSelect, gameParams);
    }
    
    /// <summary>
    /// 歌曲列表响应
    /// </summary>
    /// <param name="args"></param>
    private void OnMusicListPackage(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetMusicListPackageProto.GetEntity(value, (proto) =>
            {
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UISongItem", (go) =>
                    {
                        // Songs are always rebuilt from scratch; each item is named after its
                        // index in the reply.
                        RemoveAllChild(ContainerSong);
                        for (int i = 0; i < proto.MusicList.Count; i++)
                        {
                            var itemGo = Instantiate(go);
                            itemGo.transform.name = i.ToString();
                            itemGo.transform.SetParent(ContainerSong);
                            itemGo.transform.localScale = Vector3.one;
                            itemGo.GetComponent<UISongItem>().Init(proto.MusicList[i], OnSongClick);
                        }
                        // Forces layout so the last child's size and position are final before
                        // they are read below.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(ContainerSong.GetComponent<RectTransform>());
                        var lastItem= ContainerSong.GetChild(ContainerSong.childCount-1).GetComponent<RectTransform>();
                        // Content height is the last item's bottom edge: sizeDelta.y 120 with
                        // anchoredPosition.y 480 gives 600, and offsetMin.y 20 then makes the
                        // content 620 high.
                        float height= lastItem.sizeDelta.y + lastItem.anchoredPosition.y;
                        songScrollRect.content.sizeDelta = new Vector2(songScrollRect.content.sizeDelta.x, height+ songScrollRect.content.offsetMin.y);
                        // MusicList is assigned only after the items exist; on a missing prefab
                        // the callback throws before this.
                        MusicList = proto.MusicList;
                    });
                }
                else
                {
                    // An empty reply clears both the data and the items; no tip is shown here.
                    MusicList.Clear();
                    RemoveAllChild(ContainerSong);
                }
            });
        }, null);
    }

    private void Update()
    {
        // Moves only the x axis toward targetPos and stops once within 0.01, so the container
        // rests slightly short of the exact target.
        if (Mathf.Abs(ContainerSong.localPosition.x - targetPos) >= 0.01f&&centering)
        {
            Vector3 pos = ContainerSong.localPosition;
            pos.x = Mathf.Lerp(ContainerSong.localPosition.x, targetPos, centerSpeed * Time.deltaTime);
            ContainerSong.localPosition = pos;
        }
    }

    #region 滚动视图居中
    public void OnDrag()
    {
        centering = false;
        // The target is recomputed on every drag event so curCenterChildIndex follows the drag.
        targetPos = FindClosestPos(ContainerSong.localPosition.x);
    }

    public void OnEndDrag()
    {
        targetPos = FindClosestPos(ContainerSong.localPosition.x);
        centering = true;
    }

    /// <summary>
    /// Linear scan for the stored position nearest to currentPos, also updating
    /// curCenterChildIndex. With childPos [0, -300, -600] and currentPos -420 the distances are
    /// 420, 120, 180, giving -300 and index 1. Strict comparison keeps the earlier entry on ties;
    /// an empty list returns 0 with index 0.
    /// </summary>
    private float FindClosestPos(float currentPos)
    {
        int pos = 0;
        float closest = 0;
        curCenterChildIndex = -1;

        float distance = float.PositiveInfinity;

        for (int i = 0; i < childPos.Count; i++)
        {
            float p = childPos[i];
            float d = Mathf.Abs(p - currentPos);
            if (d < distance)
            {
                distance = d;
                closest = p;
                pos = i;
            }
        }
        curCenterChildIndex = pos;
        return closest;
    }

    /// <summary>
    /// 设置中间显示的Child的index
    /// </summary>
    public void SetCenterChild(int index)
    {
        // Only the target changes; the move starts on the next Update if centering is true.
        curCenterChildIndex = index;
        targetPos = childPos[index];
    }


    /// <summary>
    /// 得到子物体的宽度
    /// </summary>
    /// <returns></returns>
    private float GetChildItemWidth(int index)
    {
        // Reads the RectTransform size of a song child; the index must be within ContainerSong's
        // child count.
        return(ContainerSong.GetChild(index) as RectTransform).sizeDelta.x;
    }

    /// <summary>
    /// 得到子物体的高度
    /// </summary>
    /// <returns></returns>
    private float GetChildItemHeight(int index)
    {
        return (ContainerSong.GetChild(index) as RectTransform).sizeDelta.y;
    }
    #endregion


    #region 事件响应
    /// <summary>
    /// Buttons are told apart by GameObject name, so renaming one in the hierarchy silently drops
    /// its case.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnClose":
            case "top":
                {
                    // Opens the course selection form; this form is not closed here.
                    GameEntry.UI.OpenUIForm(UIFormId.UICourseSelect);
                }
                break;
            case "BtnBasic":
                musicType = MusicType.Basic;
                BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
                // The color is parsed straight into the outline component's OutlineColor; Refresh
                // on the next line is what applies it to the text.
                ColorUtility.TryParseHtmlString("#AA302F", out BtnBasic.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnBasic.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnPractice.GetComponent<Image>().sprite = ImgPractice;
                ColorUtility.TryParseHtmlString("#D68422", out BtnPractice.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnPractice.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                // Switching tabs re-requests the songs of the current course with the new type.
                UpdateMusicList(courseId);
                break;
            case "BtnPractice":
                musicType = MusicType.Practice;
                BtnBasic.GetComponent<Image>().sprite = ImgBasic;
                ColorUtility.TryParseHtmlString("#D68422", out BtnBasic.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnBasic.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnPractice.GetComponent<Image>().sprite = ImgPracticeSelected;
                ColorUtility.TryParseHtmlString("#AA302F", out BtnPractice.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnPractice.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                UpdateMusicList(courseId);
                break;
            case "BtnGameMode":
                // Mode buttons only change the cached mode and button visuals; no request is made,
                // the mode is read when a song is clicked.
                GameEntry.Data.Cache.Mode = MusicMode.GameMode;
                BtnGameMode.GetComponent<Image>().sprite = ImgSelected;
                ColorUtility.TryParseHtmlString("#AA302F", out BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnSpectrumMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnKingMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                break;
            case "BtnSpectrumMode":
                GameEntry.Data.Cache.Mode = MusicMode.SpectrumMode;
                BtnGameMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnSpectrumMode.GetComponent<Image>().sprite = ImgSelected;
                ColorUtility.TryParseHtmlString("#AA302F", out BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnKingMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                break;
            case "BtnKingMode":
                GameEntry.Data.Cache.Mode = MusicMode.KingMode;
                BtnGameMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnGameMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnSpectrumMode.GetComponent<Image>().sprite = ImgUnselected;
                ColorUtility.TryParseHtmlString("#D68422", out BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnSpectrumMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                BtnKingMode.GetComponent<Image>().sprite = ImgSelected;
                ColorUtility.TryParseHtmlString("#AA302F", out BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().OutlineColor);
                BtnKingMode.GetComponentInChildren<Text>().GetComponent<OutlineEx>().Refresh();
                break;
            default:
                break;
        }
    }
#endregion

}
