using PridaVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry screen listing the five course categories; a click opens UI_PersonCourseList with the
/// course type and the chosen category.
/// </summary>
public class UIPersonCourseSelectForm : UIFormBase
{
    #region 参数
    [SerializeField] private Text TxtTitle;
    /// <summary>
    /// Each item's level field holds a PersonCourse category value, not a difficulty level.
    /// </summary>
    public List<RetGetPersonDetailByTypeProto.PersonDetailByTypeItem> CourseList;

    public int CourseType = 3;


    [SerializeField] private Transform ContainerCourse;


    #endregion

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        UpdateCourseList();
        TxtTitle.SetText(GameEntry.Localization.GetString("Main.PersonCourse"));
    }


    /// <summary>
    /// 更新课程列表
    /// </summary>
    void UpdateCourseList()
    {
        // The list is built once and stays on later opens; the strings are not looked up again, so
        // a language change is not reflected until the form is recreated.
        if (CourseList.Count != 0)
        {
            return;
        }
        RemoveAllChild(ContainerCourse);

        var item0 = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        item0.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Grade");
        item0.level = (int)PersonCourse.Grade;
        CourseList.Add(item0);
        var item1 = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        item1.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Hanqi");
        item1.level = (int)PersonCourse.Hanqi;
        CourseList.Add(item1);


        var item2 = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        item2.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Master");
        item2.level =(int)PersonCourse.Master;
        CourseList.Add(item2);

        var item3 = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        item3.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Champion");
        item3.level =(int)PersonCourse.Champion;
        CourseList.Add(item3);

        var item4 = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        item4.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Oganization");
        item4.level =(int)PersonCourse.Oganization;
        CourseList.Add(item4);

        GameEntry.Resource.LoadAsset(ResourceCategory.UIItem, "UIPersonCourseItem", (go) =>
        {
            if (go == null)
            {
                GameEntry.LogError("item UIPersonCourseItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                return;
            }

            for (int i = 0; i < CourseList.Count; i++)
            {
                var item = Instantiate(go);
                item.transform.SetParent(ContainerCourse);
                item.transform.localScale = Vector3.one;
                item.GetComponent<UIPersonCourseItem>().Init(CourseList[i], OnCourseClick, i);
            }

        });
    }
    #region 点击事件

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);

    }

    private void OnCourseClick(RetGetPersonDetailByTypeProto.PersonDetailByTypeItem item)
    {
        // The category goes in IntParam2, where UIPersonCourseListForm reads it.
        GameEntry.UI.OpenUIForm(UIFormId.UI_PersonCourseList, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(CourseType, item.level));
    }
    #endregion
}
