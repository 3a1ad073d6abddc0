/*
 * Fills CourseList once with five fixed category entries, each holding a localized name and a
 * PersonCourse value as its level, and renders one UIPersonCourseItem per entry. Later opens find
 * the list filled and keep the items already made. A click sends the course type and the picked
 * category on to the list screen.
 */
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
    /// A non-empty list also marks the items as already built; Count is read without a null check,
    /// so the list must exist before the first open.
    /// </summary>
    public List<RetGetPersonDetailByTypeProto.PersonDetailByTypeItem> CourseList;

    /// <summary>
    /// Sent as the first int of every click and read there as the course type.
    /// </summary>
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
        // Any entry at all skips the rebuild, so the five categories are added only once per form
        // instance.
        if (CourseList.Count != 0)
        {
            return;
        }
        // Removes any children already placed under the container before the first build adds its
        // own.
        RemoveAllChild(ContainerCourse);

        // The add order Grade, Hanqi, Master, Champion, Organization is the display order and the
        // index each item gets.
        var itemGrade = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        itemGrade.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Grade");
        itemGrade.level = (int)PersonCourse.Grade;
        CourseList.Add(itemGrade);
        var itemHanqi = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        itemHanqi.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Hanqi");
        itemHanqi.level = (int)PersonCourse.Hanqi;
        CourseList.Add(itemHanqi);


        var itemMaster = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        itemMaster.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Master");
        itemMaster.level =(int)PersonCourse.Master;
        CourseList.Add(itemMaster);

        var itemChampion = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        itemChampion.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Champion");
        itemChampion.level =(int)PersonCourse.Champion;
        CourseList.Add(itemChampion);

        var itemOrganization = new RetGetPersonDetailByTypeProto.PersonDetailByTypeItem();
        itemOrganization.courseLevelName = GameEntry.Localization.GetString("PersonCourse.Oganization");
        itemOrganization.level =(int)PersonCourse.Oganization;
        CourseList.Add(itemOrganization);

        // If this load fails, CourseList is already filled, so later opens return early and this
        // instance never shows any items.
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
        // item.level carries the PersonCourse value, which the list form reads as IntParam2 and
        // casts back to PersonCourse.
        GameEntry.UI.OpenUIForm(UIFormId.UI_PersonCourseList, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(CourseType, item.level));
    }
    #endregion
}
