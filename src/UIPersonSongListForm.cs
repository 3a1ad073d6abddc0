/*
 * Lists the courses and songs of one course level and starts a round when a song is picked. OnOpen
 * reads the game type, level and course level from its BaseParams and asks the server for the
 * course list. OnCourseListPackage rebuilds the course items only when the list changed and
 * selects a course, which requests the music list for the chosen tab, Basic or Practice.
 * OnMusicListPackage rebuilds the song items and records one snap position per item in childPos.
 * The drag handlers and Update use those positions to ease the song row onto the nearest item. An
 * OnRefreshMyNoteSong event repeats the course request until the form is destroyed.
 */
using PridaVia;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIPersonSongListForm : UIFormBase
{
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Text TxtCourseTitle;
    [SerializeField] private Transform ContainerCourse;
    // 曲目标Container
    [SerializeField] private Transform ContainerSong;
    [SerializeField] private Sprite ImgBasic;
    [SerializeField] private Sprite ImgBasicSelected;
    [SerializeField] private Sprite ImgPractice;
    [SerializeField] private Sprite ImgPracticeSelected; 
    [SerializeField] private Button BtnBasic;
    [SerializeField] private Button BtnPractice;
    [SerializeField] private ScrollRect songScrollRect;
    [SerializeField] private LayoutGroup layoutGroup;
    
    private BaseParams baseParams;

    [SerializeField] private int gameType;
    [SerializeField] private int level;
    [SerializeField] private CourseLevel courseLevel;
    private MusicType musicType;
    private int courseId;
    /// <summary>
    /// Snap targets for ContainerSong's local x, one per song item in child order; they are rebuilt
    /// only when the song items are rebuilt.
    /// </summary>
    private List<float> childPos = new List<float>();
    private bool canPlay;
    public List<RetGetExclusiveMusicProto.ExclusiveMusicItem> CourseList = new List<RetGetExclusiveMusicProto.ExclusiveMusicItem>();
    public List<RetGetExclusiveMusicProto.ExclusiveMusicItem> MusicList = new List<RetGetExclusiveMusicProto.ExclusiveMusicItem>();

    /// <summary>
    /// Local x that Update eases ContainerSong toward; set by the drag handlers and SetCenterChild.
    /// </summary>
    private float targetPos;

    /// <summary>
    /// Lerp speed per second; Update multiplies it by the frame time.
    /// </summary>
    public float centerSpeed = 40f;
    /// <summary>
    /// While false, Update leaves the song row wherever the drag puts it.
    /// </summary>
    public bool centering = true;

    /// <summary>
    /// Returns null when ContainerSong is missing or the index is outside its children, including
    /// -1.
    /// </summary>
    public GameObject curCenterChildItem
    {
        get
        {
            GameObject child = null;
            if(ContainerSong != null)
            {
                if(curCenterChildIndex >= 0  && curCenterChildIndex < ContainerSong.childCount)
                {
                    child = ContainerSong.GetChild(curCenterChildIndex).gameObject;
                }
                
            }
            return child;
        }
    }
    /// <summary>
    /// Index into both childPos and ContainerSong's children; FindClosestPos and SetCenterChild
    /// update it.
    /// </summary>
    public int curCenterChildIndex = 0;

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        // Must match the AddEventListener in OnOpen so a destroyed form is not called by
        // OnRefreshMyNoteSong events.
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.OnRefreshMyNoteSong,OnUpdateCourse);
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        // userData must be a BaseParams; the as-cast gives null for any other type and the next
        // line would then throw.
        BaseParams baseParams = userData as BaseParams;
        gameType = baseParams.IntParam2;
        level = baseParams.IntParam3;
        courseLevel = (CourseLevel)baseParams.IntParam4;

        TxtCourseTitle.SetText(GameEntry.Localization.GetString("GameList.Title"));

        // Course levels other than these four leave the title text unchanged.
        if (courseLevel == CourseLevel.Initiation)
            TxtTitle.SetText(GameEntry.Localization.GetString("CourseSelect.Initiation") + "- " + baseParams.StringParam1);
        else if (courseLevel == CourseLevel.Primary)
            TxtTitle.SetText(GameEntry.Localization.GetString("CourseSelect.Primary") + "- " + baseParams.StringParam1);
        else if (courseLevel == CourseLevel.Middle)
            TxtTitle.SetText(GameEntry.Localization.GetString("CourseSelect.Middle") + "- " + baseParams.StringParam1);
        else if (courseLevel == CourseLevel.High)
            TxtTitle.SetText(GameEntry.Localization.GetString("CourseSelect.High") + "- " + baseParams.StringParam1);

        // Registered here and removed in OnBeforeDestroy, so the events only reach a live form.
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.OnRefreshMyNoteSong, OnUpdateCourse);
        this.RemoveAllChild(ContainerSong);
        // Emptying both lists makes the first non-empty reply differ in count, so the course and
        // song items are always built on first load.
        this.CourseList.Clear();
        this.MusicList.Clear();
        UpdateCourseList();

        Text textBasic = BtnBasic.GetComponentInChildren<Text>();
        Text textPractice = BtnPractice.GetComponentInChildren<Text>();
        if (textBasic != null && textPractice != null)
        {
            textBasic.text = GameEntry.Localization.GetString("GameList.ButtonBasic");
            textPractice.text = GameEntry.Localization.GetString("GameList.ButtonPractice");
        }
    }

    private void OnUpdateCourse(object userData)
    {
        UpdateCourseList();
    }

    private void UpdateCourseList()
    {
        // Unless the cache marks a return, the tab resets to Basic; on a return the current
        // musicType is kept for the next music request.
        if (GameEntry.Data.Cache.IsReturn == false)
        {
            musicType = MusicType.Basic;
            BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
            BtnPractice.GetComponent<Image>().sprite = ImgPractice;
        }
        // Type -1 is sent for the course list, while UpdateMusicList sends the selected music type
        // and a course id.
        GameEntry.Http.SendProto(new GetExclusiveMusicProto()
        {
            GameType = gameType,
            Level = level,
            CourseLevel = (int)courseLevel,
            Type = -1
        }, OnCourseListPackage);
    }
    private void UpdateMusicList(int CourseId)
    {
        GameEntry.Http.SendProto(new GetExclusiveMusicProto()
        {
            GameType = gameType,
            Level = level,
            CourseId = CourseId,
            CourseLevel = (int)courseLevel,
            Type = (int)musicType
        }, OnMusicListPackage);
    }
    private void OnCourseListPackage(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetGetExclusiveMusicProto.GetEntity(value, (proto) =>
            {
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UICourseItem", (go) =>
                    {
                        if (go == null)
                        {
                            // A missing prefab only logs an error; the stored course list, items
                            // and selection stay as they were.
                            GameEntry.LogError("item UICourseItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                        }
                        else
                        {
                            bool Refresh = false;

                            // Keeps the first entry for each courseId and drops later repeats,
                            // keeping the order. Example: course ids 5, 7, 5 become 5, 7.
                            proto.list = proto.list.Where((x, i) => proto.list.FindIndex(z => z.courseId == x.courseId) == i).ToList();

                            // 如果数量不一致 直接刷新界面
                            if (proto.list.Count != CourseList.Count)
                                Refresh = true;
                            if (Refresh == false)
                            {
                                // 依次比较　如果不一致，则刷新界面了
                                for (int i = 0; i < proto.list.Count; i++)
                                {
                                    // The counts are equal here, so both lists have an entry at
                                    // each i. Any differing field at any position marks the list
                                    // changed, and the loop keeps running after a change is found.
                                    if (CourseList[i].courseId.CompareTo(proto.list[i].courseId) != 0 ||
                                        CourseList[i].level.CompareTo(proto.list[i].level) != 0 ||
                                        CourseList[i].courseLevelName != proto.list[i].courseLevelName ||
                                        CourseList[i].courseName.CompareTo(proto.list[i].courseName) != 0 ||
                                        CourseList[i].musicName != proto.list[i].musicName ||
                                        CourseList[i].order != proto.list[i].order)
                                    {
                                        Refresh = true;
                                    }
                                }
                            }

                            // Stored after the comparison, so the next reply is compared with this
                            // one.
                            CourseList = proto.list;

                            int index = 0;
                            // When nothing changed the existing course items stay, but the
                            // selection below still runs and requests the songs again.
                            if (Refresh)
                            {
                                RemoveAllChild(ContainerCourse);
                            }
                            for (int i = 0; i < proto.list.Count; i++)
                            {
                                if (Refresh)
                                {
                                    RetCourseListPackageProto.CourseItem item = new RetCourseListPackageProto.CourseItem();
                                    item.courseLevelId = (int)courseLevel;
                                    item.courseName = proto.list[i].courseName;
                                    item.serialNumber = proto.list[i].order;
                                    item.courseId = proto.list[i].courseId;
                                    item.unlock = true;
                                    item.canPlay = true;

                                    GameObject itemGo = Instantiate(go);
                                    itemGo.transform.SetParent(ContainerCourse);
                                    itemGo.transform.localScale = Vector3.one;
                                    itemGo.GetComponent<UICourseItem>().Init(item, OnCourseClick);
                                }
                                // Selects the cached course if it appears in the list, otherwise
                                // the first course. Example: cached id 7 with ids 5, 7 selects
                                // index 1; a cached id of 0 or one not in the list keeps index 0.
                                if (GameEntry.Data.Cache.CourseId > 0 && proto.list[i].courseId == GameEntry.Data.Cache.CourseId)
                                    index = i;
                            }
                            // True for any non-empty list, since index is either 0 or a position
                            // that was found.
                            if (proto.list.Count > index)
                            {
                                LoadCourseData(proto.list[index]);
                            }
                        }
                    });
                }
                else
                {
                    // An empty reply clears the stored list and the items, so the next non-empty
                    // reply rebuilds them.
                    CourseList.Clear();
                    RemoveAllChild(ContainerCourse);
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("PersonCourse.StayTuned"));
                }
            });
        });
    }

    private void OnSongClick(RetMusicListPackageProto.MusicItem item)
    {
        // Ignored while a round is running; the result form clears PlayingGame when it closes.
        if (GameEntry.Data.Cache.PlayingGame)
            return;

        // Resets the per-round data that the result form later reads, then stores the music and
        // level for the loading form.
        GameEntry.Data.Cache.CurrentPersonData.Reset();
        GameEntry.Data.Cache.CurrCourseType = Course.CourseTypePerson;
        GameEntry.Data.Cache.MusicId = item.musicId;
        GameEntry.Data.Cache.CourseLevelId = (int)courseLevel;
        GameEntry.Data.Cache.MusicName = item.musicName;
        GameEntry.Data.Cache.PlayingGame = true;
        // The MIDI file URL and the music file URL go to the loading form as its first two
        // strings.
        GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(item.midiFileUrl, item.musicFileUrl, null, null, null));
    }

    /// <summary>
    /// Used for the automatic selection after the course list arrives; unlike OnCourseClick it
    /// keeps the current tab.
    /// </summary>
    private void LoadCourseData(RetGetExclusiveMusicProto.ExclusiveMusicItem item)
    {
        courseId = item.courseId;
        GameEntry.Data.Cache.CourseId = courseId;
        UpdateMusicList(item.courseId);
        // Dispatches CourseSelect with the course id as the first int.
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.CourseSelect, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(item.courseId,0,0,0,0));
    }

    private void OnCourseClick(RetCourseListPackageProto.CourseItem item)
    {
        // A course picked by hand always opens on the Basic tab.
        musicType = MusicType.Basic;
        BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
        BtnPractice.GetComponent<Image>().sprite = ImgPractice;

        courseId = item.courseId;
        GameEntry.Data.Cache.CourseId = courseId;
        UpdateMusicList(item.courseId);
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.CourseSelect, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(item.courseId, 0, 0, 0, 0));
    }
    private void OnMusicListPackage(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetGetExclusiveMusicProto.GetEntity(value, (proto) =>
            {
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UISongItem", (go) =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item UISongItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                        }
                        else
                        {
                            bool Refresh = false;

                            // 如果数量不一致 直接刷新界面
                            if (proto.Size != MusicList.Count)
                                Refresh = true;
                            if (Refresh == false)
                            {
                                // 依次比较　如果不一致，则刷新界面了
                                for (int i = 0; i < proto.list.Count; i++)
                                {
                                    if (MusicList[i].courseId.CompareTo(proto.list[i].courseId) != 0 ||
                                        MusicList[i].level.CompareTo(proto.list[i].level) != 0 ||
                                        MusicList[i].courseLevelName.CompareTo(proto.list[i].courseLevelName) != 0 ||
                                        MusicList[i].courseName.CompareTo(proto.list[i].courseName) != 0 ||
                                        MusicList[i].musicName.CompareTo(proto.list[i].musicName) != 0 ||
                                        MusicList[i].order.CompareTo(proto.list[i].order) != 0)
                                    {
                                        Refresh = true;
                                        break;
                                    }
                                }
                            }

                            // When nothing changed, the existing song items and childPos stay as
                            // they are.
                            MusicList = proto.list;

                            if (Refresh)
                            {
                                RemoveAllChild(ContainerSong);
                                childPos.Clear();
                                // Each song item is built from the reply's fields, always
                                // unlocked, and wired to OnSongClick.
                                for (int i = 0; i < proto.list.Count; i++)
                                {
                                    RetMusicListPackageProto.MusicItem item = new RetMusicListPackageProto.MusicItem();
                                    item.courseLevelId = (int)courseLevel;
                                    item.courseId = proto.list[i].courseId;
                                    item.musicId = proto.list[i].musicId;
                                    item.musicName = proto.list[i].musicName;
                                    item.serialNumber = proto.list[i].order;
                                    item.cover = proto.list[i].cover;
                                    item.musicFileUrl = proto.list[i].musicFileUrl;
                                    item.midiFileUrl = proto.list[i].midiFileUrl;
                                    item.lyricsFileUrl = proto.list[i].lyricsFileUrl;
                                    item.unlock = true;

                                    GameObject itemGo = Instantiate(go);
                                    itemGo.transform.SetParent(ContainerSong);
                                    // Uses the item's width before it is scaled, so every item is
                                    // assumed to have the same width. The content moves left to
                                    // show later items. Example: width 300 gives 0, -300, -600.
                                    childPos.Add(-childPos.Count * (itemGo.transform as RectTransform).sizeDelta.x);
                                    itemGo.transform.localScale = Vector3.one;
                                    itemGo.GetComponent<UISongItem>().Init(item, OnSongClick);
                                }
                            }
                        }
                    });
                }
                else
                {
                    // Clears the snap targets' source list, the items and their snap positions.
                    MusicList.Clear();
                    childPos.Clear();
                    RemoveAllChild(ContainerSong);
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("PersonCourse.StayTuned"));
                }
            });
        });
    }

    private void Update()
    {
        // 定位控制
        if (Mathf.Abs(ContainerSong.localPosition.x - targetPos) >= 0.01f && centering)
        {
            // Runs only while centering and more than 0.01 from the target. Mathf.Lerp clamps its
            // factor to 1, so at speed 40 and 60 frames per second each frame covers about two
            // thirds of the gap (40 × 1/60 ≈ 0.67). Any frame of 0.025 seconds or longer jumps
            // straight to the target.
            var pos = ContainerSong.localPosition;
            pos.x = Mathf.Lerp(ContainerSong.localPosition.x, targetPos, centerSpeed * Time.deltaTime);
            ContainerSong.localPosition = pos;
        }
    }

    public void OnDrag()
    {
        // Stops the easing so Update does not pull against the drag, while still tracking the
        // nearest item as the row moves.
        centering = false;
        targetPos = FindClosestPos(ContainerSong.localPosition.x);
    }

    public void OnEndDrag()
    {
        // The target is recomputed from the final drag position before easing resumes.
        targetPos = FindClosestPos(ContainerSong.localPosition.x);
        centering = true;
    }

    // 查找最近的小节点位置
    private float FindClosestPos(float currentPos)
    {
        // Linear search over childPos; ties keep the earlier item because the comparison is
        // strict. Example: positions 0, -300, -600 and a current x of -380 give distances 380, 80,
        // 220, so the result is -300 at index 1. With no positions it returns 0 and index 0.
        var index = 0;
        // 初始最小值为 无穷大
        float result = 0;
        curCenterChildIndex = -1;
        float min = Mathf.Infinity;

        for (int i = 0; i < childPos.Count; i++)
        {
            float pos = childPos[i];

            float dis = Mathf.Abs(pos - currentPos);

            if (dis < min)
            {
                min = dis;
                result = pos;
                index = i;
            }
        }
        curCenterChildIndex = index;
        return result;
    }

    public void SetCenterChild(int index)
    {
        this.curCenterChildIndex = index;
        // index must be within childPos or the list indexer throws; the row moves there through
        // Update while centering is on.
        this.targetPos = childPos[index];
    }

    private float GetChildItemWidth(int index)
    {
        // Reads sizeDelta, which equals the rect's size only when its anchors coincide.
        return (ContainerSong.GetChild(index) as RectTransform).sizeDelta.x;
    }

    private float GetChildItemHeight(int index)
    {
        return (ContainerSong.GetChild(index) as RectTransform).sizeDelta.y;
    }
    
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            // Each tab sets the music type, swaps both button sprites and requests the songs again
            // for the current course.
            case "BtnBasic":
                musicType = MusicType.Basic;
                BtnBasic.transform.GetComponent<Image>().sprite = ImgBasicSelected;
                BtnPractice.GetComponent<Image>().sprite = ImgPractice;
                UpdateMusicList(courseId);
                break;
            case "BtnPractice":
                musicType = MusicType.Practice;
                BtnBasic.GetComponent<Image>().sprite = ImgBasic;
                BtnPractice.GetComponent<Image>().sprite = ImgPracticeSelected;
                UpdateMusicList(courseId);
                break;
        }
    }
}
