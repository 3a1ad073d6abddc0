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
        var datas = userData as BaseParams;
        GameType = (PkCourse) datas.IntParam1;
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
        RemoveAllChild(ContainerCourse);
        var listPkDetail = new List<RetGetPkDetailByTypeProto.PkDetailByTypeItem>();
        if (GameType == PkCourse.Speed)
        {
            var item = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item.levelName = GameEntry.Localization.GetString("PKCourse.30s");
            item.gameLevel = 30;
            listPkDetail.Add(item);
            var item1 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item1.levelName = GameEntry.Localization.GetString("PKCourse.1min");
            item1.gameLevel = 60;
            listPkDetail.Add(item1);
            var item2 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item2.levelName = GameEntry.Localization.GetString("PKCourse.1min30s");
            item2.gameLevel = 90;
            listPkDetail.Add(item2);
            var item3 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item3.levelName = GameEntry.Localization.GetString("PKCourse.2min");
            item3.gameLevel = 120;
            listPkDetail.Add(item3);
            var item4 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item4.levelName = GameEntry.Localization.GetString("PKCourse.2min30s");
            item4.gameLevel = 150;
            listPkDetail.Add(item4);
            var item5 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item5.levelName = GameEntry.Localization.GetString("PKCourse.3min");
            item5.gameLevel = 180;
            listPkDetail.Add(item5);
            var item6 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item6.levelName = GameEntry.Localization.GetString("PKCourse.4min");
            item6.gameLevel = 240;
            listPkDetail.Add(item6);
            var item7 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item7.levelName = GameEntry.Localization.GetString("PKCourse.5min");
            item7.gameLevel = 300;
            listPkDetail.Add(item7);
        }
        else if (GameType == PkCourse.Rhythm)
        {

            var item = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item.levelName = GameEntry.Localization.GetString("PKCourse.Primary");
            item.gameLevel = 1;
            listPkDetail.Add(item);
            var item1 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item1.levelName = GameEntry.Localization.GetString("PKCourse.Middle");
            item1.gameLevel = 2;
            listPkDetail.Add(item1);
            var item2 = new RetGetPkDetailByTypeProto.PkDetailByTypeItem();
            item2.levelName = GameEntry.Localization.GetString("PKCourse.High");
            item2.gameLevel = 3;
            listPkDetail.Add(item2);
        }
       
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
                    var obj = Instantiate(go);
                    obj.transform.SetParent(ContainerCourse);
                    obj.transform.localScale = Vector3.one;
                    obj.GetComponent<UIPkCourseSelectItem>().Init(listPkDetail[i],OnCourseClick,GameType,i);
                }
            });
    }

    private void OnCourseClick(RetGetPkDetailByTypeProto.PkDetailByTypeItem item)
    {
        GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseList,
            GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
                .SetInt((int) GameType, item.gameLevel)
                .SetString("-" + item.levelName));
    }

}
