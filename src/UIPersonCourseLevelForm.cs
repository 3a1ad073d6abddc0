/*
 * Builds a fixed list of four tier entries (Initiation, Primary, Middle, High) without any server
 * request and renders one UIPersonCourseLevelItem per entry under ContainerCourse. OnOpen reads
 * the course type, category, level and level name from a BaseParams, records level and category in
 * the shared person cache, then rebuilds the list. A tier click forwards those values together
 * with the tier's level.
 */
using PridaVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows the four fixed difficulty tiers (1 to 4) for one category and level, and passes the chosen
/// tier on to UI_PersonSongList.
/// </summary>
public class UIPersonCourseLevelForm : UIFormBase
{
    #region 参数
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Transform ContainerCourse;
    [SerializeField] private Sprite[] Sprites;
    [SerializeField] private ScrollRect courseScrollRect;
     [SerializeField] private LayoutGroup layoutGroup;
    private BaseParams baseParams;
    private int GameType;
    private int level = 0;
    private string levelName;
    private int CourseType=3;

    /// <summary>
    /// 不可以看，暂不开放游戏玩法
    /// </summary>
    private bool canPlay;

     public List<RetGetExclusiveMusicProto.ExclusiveMusicItem> GameDetail;
    #endregion
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    /// <summary>
    /// Expects a BaseParams: IntParam1 course type, IntParam2 category, IntParam3 level,
    /// StringParam1 level name; any other userData makes param null and throws.
    /// </summary>
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        var param = userData as BaseParams;
        CourseType = param.IntParam1;
        GameType =  param.IntParam2;
        level = param.IntParam3;
        levelName = param.StringParam1;
        TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.LevelSelect")+param.StringParam1);
        // The category int is cast to PersonCourse here, so it must be one of that enum's values
        // for the cache to hold a meaningful category.
        GameEntry.Data.Cache.CurrentPersonData.GameLevel = level;
        GameEntry.Data.Cache.CurrentPersonData.PersonCourseType = (PersonCourse)GameType;
        UpdateCourseList();
       
    }
     void OnUpdateCourse(object userData)
    {
        UpdateCourseList();
    }



    /// <summary>
    /// 更新课程列表
    /// </summary>
    void UpdateCourseList()
    {
        // A fresh list is made on every call, so reopening the form does not append duplicate
        // tiers; the order of the adds below is the display order and the index each item
        // receives.
        GameDetail = new List<RetGetExclusiveMusicProto.ExclusiveMusicItem>();
        var itemInitiation = new RetGetExclusiveMusicProto.ExclusiveMusicItem();
        itemInitiation.courseLevelName = GameEntry.Localization.GetString("CourseSelect.Initiation");
        itemInitiation.level = (int)CourseLevel.Initiation;
        GameDetail.Add(itemInitiation);
        var itemPrimary=new RetGetExclusiveMusicProto.ExclusiveMusicItem();
        itemPrimary.courseLevelName=GameEntry.Localization.GetString("CourseSelect.Primary");
        itemPrimary.level=(int)CourseLevel.Primary;
        GameDetail.Add(itemPrimary);
        var itemMiddle=new RetGetExclusiveMusicProto.ExclusiveMusicItem();
        itemMiddle.courseLevelName=GameEntry.Localization.GetString("CourseSelect.Middle");
        itemMiddle.level=(int)CourseLevel.Middle;
        GameDetail.Add(itemMiddle);
        var itemHigh=new RetGetExclusiveMusicProto.ExclusiveMusicItem();
        itemHigh.courseLevelName=GameEntry.Localization.GetString("CourseSelect.High");
        itemHigh.level=(int)CourseLevel.High;
        GameDetail.Add(itemHigh);
        // Old children are removed only inside this callback, right before the new items are made,
        // so if the prefab fails to load the previously shown items stay.
        GameEntry.Resource.LoadAsset(ResourceCategory.UIItem, "UIPersonCourseLevelItem", (go) =>
        {
            // A missing prefab is logged and the method returns, leaving GameDetail filled but
            // nothing new on screen.
            if (go == null)
            {
                GameEntry.LogError("item UIPersonCourseLevelItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                return;
            }
           
            RemoveAllChild(ContainerCourse);
            for (int i = 0; i < GameDetail.Count; i++)
            {
                var item = Instantiate(go);
                item.transform.SetParent(ContainerCourse);
                // SetParent keeps the world transform by default, which can leave a scale other
                // than one under a scaled canvas, so the scale is reset after parenting.
                item.transform.localScale = Vector3.one;
                // The index passed runs 0 to 3, matching the position in GameDetail.
                item.GetComponent<UIPersonCourseLevelItem>().Init(GameDetail[i], OnCourseClick, i);
            }
               
        });
    }
    private void OnCourseClick(RetGetExclusiveMusicProto.ExclusiveMusicItem item)
    {
        // Forwards all four ints in order (course type, category, level, tier) plus the level
        // name; UI_PersonSongList reads them by position.
        GameEntry.UI.OpenUIForm(UIFormId.UI_PersonSongList,GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
        .SetInt(CourseType,GameType,level,item.level)
        .SetString(levelName));
    }
    #region 点击事件

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);

    }
    #endregion
}
