/*
 * Requests the levels of one category from the server with GetExclusiveMusicProto and shows one
 * UIPersonCourseItem2 per distinct level under ContainerCourse. Each reply is compared with the
 * entries already shown, and the items are rebuilt only when the count, a level or a name differs.
 * An empty reply clears the list and shows a tip instead. The title is chosen from the category,
 * and a click opens the level screen with course type, category, level and level name.
 */
using PridaVia;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Loads the levels of one category from the server and opens UI_PersonCourseLevel for the level
/// that is picked.
/// </summary>
public class UIPersonCourseListForm : UIFormBase
{
    #region 参数
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Transform ContainerCourse;
    [SerializeField] private Sprite[] Sprites;
    [SerializeField] private ScrollRect courseScrollRect;

     [SerializeField] private LayoutGroup layoutGroup;

    private BaseParams baseParams;

   /// <summary>
   /// Although serialized, this is overwritten on every OnOpen from IntParam2.
   /// </summary>
   [SerializeField] private PersonCourse GameType;
    /// <summary>
    /// OnOpen never reads IntParam1, so this stays 3 and is what every click forwards as the course
    /// type.
    /// </summary>
    private int CourseType=3;
    /// <summary>
    /// 不可以看，暂不开放游戏玩法
    /// </summary>
    private bool canPlay;
    /// <summary>
    /// Holds the entries shown now and is the baseline each reply is compared against; Count is
    /// read without a null check, so it must exist before the first reply.
    /// </summary>
    [SerializeField] public List<RetGetExclusiveMusicProto.ExclusiveMusicItem> GameDetail;

    /// <summary>
    /// Levels already added during the current rebuild, used to drop later reply entries that
    /// repeat a level.
    /// </summary>
    private List<int> levelList = new List<int>();
    #endregion

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
       
        var param = userData as BaseParams;
        GameType = (PersonCourse)param.IntParam2;

        // A category of 0 returns before any title or request, so whatever list was shown before
        // stays.
        if(GameType==0)
        {
            return;
        }
        // A category matching none of these five leaves the title as it was but still sends the
        // request.
        if(GameType==PersonCourse.Master)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.Master"));
        }else if(GameType==PersonCourse.Champion)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.Champion")); 
        }else if(GameType==PersonCourse.Grade)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.Grade"));
        }else if(GameType==PersonCourse.Hanqi)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.Hanqi"));
        }else if(GameType==PersonCourse.Oganization)
        {
            TxtTitle.SetText(GameEntry.Localization.GetString("PersonCourse.Oganization"));
        }
       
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
        // The category goes out as its int value; the reply is handled in OnGetExclusiveMusic.
        GameEntry.Http.SendProto(new GetExclusiveMusicProto()
        {
            GameType=(int)GameType,
            Type=-1

        }, OnGetExclusiveMusic);
    }

    private void OnGetExclusiveMusic(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetGetExclusiveMusicProto.GetEntity(value, proto =>
            {
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset(ResourceCategory.UIItem, "UIPersonCourseItem2", (go) =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item UIPkCourseItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }
                        bool notEqual=false;
                        // Duplicate levels make this differ on every refresh: a reply with levels
                        // [1, 1, 2] leaves GameDetail with two entries, 2 is not 3, so the list is
                        // rebuilt each time.
                        if(GameDetail.Count!=proto.list.Count){
                            notEqual=true;
                        }
                        // Element comparison runs only when counts match, which keeps
                        // GameDetail[i] in range.
                        if(!notEqual){
                        for (int i = 0; i < proto.list.Count; i++)
                        {
                            RetGetExclusiveMusicProto.ExclusiveMusicItem item = GameDetail[i];
                            if (item.level.CompareTo(proto.list[i].level) != 0 ||
                                GameDetail[i].courseLevelName != proto.list[i].courseLevelName)
                            {
                                notEqual = true;
                            }
                        }
                        }
                        // When nothing differs, the existing children are left untouched and no
                        // items are recreated.
                        if (notEqual)
                        {
                            GameDetail.Clear();
                            levelList.Clear();
                            RemoveAllChild(ContainerCourse);
                            for (int i = 0; i < proto.Size; i++)
                            {
                                // Only the first entry of each level is kept; for levels [1, 1, 2]
                                // items are made for reply indexes 0 and 2, so the index passed to
                                // Init can skip numbers.
                                if(!levelList.Contains(proto.list[i].level)){
                                                                    levelList.Add(proto.list[i].level);

                                   GameDetail.Add(proto.list[i]);
                                var item = Instantiate(go);
                                item.transform.SetParent(ContainerCourse);
                                item.transform.localScale = Vector3.one;
                                item.GetComponent<UIPersonCourseItem2>().Init(proto.list[i], OnCourseClick, (int)GameType,i);

                                }
                                
                            }
                            }
                    });
                }
                else
                {
                    // levelList is not cleared here; it is cleared again at the start of the next
                    // rebuild.
                    GameDetail.Clear();
                    RemoveAllChild(ContainerCourse);
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("PersonCourse.StayTuned"),1);
                    
                    
                }
            });
        }, null);
    }

    #region 点击事件

    
    private void OnCourseClick(RetGetExclusiveMusicProto.ExclusiveMusicItem item)
    {
        // Three ints go out in the order course type, category, level, plus the level name,
        // matching how UIPersonCourseLevelForm.OnOpen reads IntParam1 to IntParam3 and
        // StringParam1.
        GameEntry.UI.OpenUIForm(UIFormId.UI_PersonCourseLevel,GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
        .SetInt(CourseType,(int)GameType,item.level)
        .SetString(item.courseLevelName));
    }

    private void Update()
    {
       
    }
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);

    }
    #endregion
}
