/*
 * Shows the level choices for a PK course type and passes the chosen level on to the course list.
 * OnOpen reads the type from BaseParams and sets the title. It then builds the options locally,
 * with no server request, and UpdateCourseList creates one UIPkCourseSelectItem per option under
 * ContainerCourse. OnCourseClick forwards the type, the option's gameLevel and a title suffix to
 * the list form, which reads the type from IntParam1, the level from IntParam2 and the suffix from
 * StringParam1.
 */
using System.Collections.Generic;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIPkCourseSelectLevel2Form : UIFormBase
{
    [SerializeField] private Text TxtTitle;
    public List<RetShowGameTypeProto.GameTypeItem> GameTypeList;
    [SerializeField] private Transform ContainerCourse;
    private PkCourse GameType;
    public int CourseType = 2;
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        var param = userData as BaseParams;
        GameType = (PkCourse) param.IntParam1;
        // Header skips both the title and the list build. The container is not cleared on this
        // path, so it keeps whatever items it already held.
        if (GameType == PkCourse.Header)
            return;

        if (GameType == PkCourse.Speed)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.SpeedLevelSelect"));
        }
        else if (GameType == PkCourse.Rhythm)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.RhythmLevelSelect"));
        }
        else if (GameType == PkCourse.Endurance)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PKCourse.EnduranceLevelSelect"));
        }
        UpdateCourseList();
    }

    private void UpdateCourseList()
    {
        // Clearing first stops a reopened form from stacking new items on top of those from an
        // earlier type.
        RemoveAllChild(ContainerCourse);
        var listPkDetail = new List<RetGetPkDetailByTypeProto.PkDetailByTypeItem>();
        if (GameType == PkCourse.Speed)
        {
            // For speed, gameLevel holds the number of seconds that the label key names:
            // "PKCourse.1min30s" pairs with 90. There are eight options, from 30 up to 300, in
            // ascending order.
            var item30s = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item30s.levelName = GameEntry.Localization.GetString("PKCourse.30s");
            item30s.gameLevel = 30;
            listPkDetail.Add(item30s);
            var item1min = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item1min.levelName = GameEntry.Localization.GetString("PKCourse.1min");
            item1min.gameLevel = 60;
            listPkDetail.Add(item1min);
            var item1min30s = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item1min30s.levelName = GameEntry.Localization.GetString("PKCourse.1min30s");
            item1min30s.gameLevel = 90;
            listPkDetail.Add(item1min30s);
            var item2min = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item2min.levelName = GameEntry.Localization.GetString("PKCourse.2min");
            item2min.gameLevel = 120;
            listPkDetail.Add(item2min);
            var item2min30s = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item2min30s.levelName = GameEntry.Localization.GetString("PKCourse.2min30s");
            item2min30s.gameLevel = 150;
            listPkDetail.Add(item2min30s);
            var item3min = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item3min.levelName = GameEntry.Localization.GetString("PKCourse.3min");
            item3min.gameLevel = 180;
            listPkDetail.Add(item3min);
            var item4min = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item4min.levelName = GameEntry.Localization.GetString("PKCourse.4min");
            item4min.gameLevel = 240;
            listPkDetail.Add(item4min);
            var item5min = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item5min.levelName = GameEntry.Localization.GetString("PKCourse.5min");
            item5min.gameLevel = 300;
            listPkDetail.Add(item5min);
        }
        else if (GameType == PkCourse.Rhythm)
        {

            // Rhythm levels are plain ranks: 1, 2 and 3 for primary, middle and high.
            var itemPrimary = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            itemPrimary.levelName = GameEntry.Localization.GetString("PKCourse.Primary");
            itemPrimary.gameLevel = 1;
            listPkDetail.Add(itemPrimary);
            var itemMiddle = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            itemMiddle.levelName = GameEntry.Localization.GetString("PKCourse.Middle");
            itemMiddle.gameLevel = 2;
            listPkDetail.Add(itemMiddle);
            var itemHigh = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            itemHigh.levelName = GameEntry.Localization.GetString("PKCourse.High");
            itemHigh.gameLevel = 3;
            listPkDetail.Add(itemHigh);
        }
       
        // Any other type, endurance included, leaves the list empty, so the loaded prefab produces
        // no items.
        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIPkCourseSelectItem",
            go =>
            {
                if (go == null)
                {
                    
                    GameEntry.LogError("item UIPkCourseSelectItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                    return;
                }

                for (int i = 0; i < listPkDetail.Count; i++)
                {
                    var itemGo = Instantiate(go);
                    itemGo.transform.SetParent(ContainerCourse);
                    itemGo.transform.localScale = Vector3.one;
                    // Each item gets the type as PkCourse and its position i, which is its order
                    // in listPkDetail.
                    itemGo.GetComponent<UIPkCourseSelectItem>().Init(listPkDetail[i],OnCourseClick,GameType,i);
                }
            });
    }

    private void OnCourseClick(RetGetPkDetailByTypeProto.PkDetailByTypeItem item)
    {
        // Example: choosing the 1min speed option sends level 60 and the suffix "-" plus its
        // localized label. The list title then reads as the speed title followed by that suffix,
        // and 60 becomes the cached GameLevel used in the detail request.
        GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseList,
            GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
                .SetInt((int) GameType, item.gameLevel)
                .SetString("-" + item.levelName));
    }

}
