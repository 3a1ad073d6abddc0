/*
 * Shows the hit-nail course list for the course type stored in the shared cache and starts a game
 * when an unlocked course is picked. OnOpen sets the title and requests the list, and
 * OnCourseListPackage parses the reply, loads the row prefab and rebuilds the rows only when the
 * reply differs from CourseList. Each row reports clicks to OnCourseClick, which writes the chosen
 * song into the cache and opens the loading form. The cache's PlayingGame flag makes a second
 * click do nothing while a game runs.
 */
using PridaVia;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHitNailListForm : UIFormBase
{
    [SerializeField]
    private Text TxtTitle;

    [SerializeField]
    private Transform ContainerCourse;

    [SerializeField]
    private ScrollRect ScrollView;

    private BaseParams baseParams;

    /// <summary>
    /// Last list received from the server, compared with each new reply to decide whether the rows
    /// must be rebuilt.
    /// </summary>
    public List<RetHitNailListProto.CourseItem> CourseList;

    protected override void OnOpen(object userData)
    {
        // The title depends only on whether the cached course type is Eartrain; every other type
        // gets the second title.
        TxtTitle.SetText(GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType == HitNailCourse.Eartrain ? "节奏征服者-练耳模式" : "节奏征服者-视奏模式");
        // ScrollRect multiplies the scroll delta by this value, so a negative sensitivity reverses
        // the mouse-wheel direction.
        ScrollView.scrollSensitivity = -50.0f;
        UpdateCourseList();
        GameEntry.Data.Cache.CurrCourseType = Course.CourseTypeHitNail;
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }

    private void OnUpdateCourse()
    {
        UpdateCourseList();
    }

    private void UpdateCourseList()
    {
        HitNailListProto proto = new HitNailListProto();
        // The server is asked for the list of the cached course type, sent as its integer value.
        proto.Type = (int)GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType;
        GameEntry.Http.SendProto(proto, OnCourseListPackage);
    }

    private void OnCourseListPackage(HttpCallBackArgs args)
    {
        args.Pass((string value) =>
        {
            RetHitNailListProto.GetEntity(value, (RetHitNailListProto proto) => { 
                if (proto.Size > 0)
                {
                    string[] assets = new string[] { "UIHitNailMusicNameItem" };
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, assets[0], (GameObject go) =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item " + assets[0] + GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }

                        // Rows are rebuilt when the count differs or any position differs in
                        // styleName, pass or unlock. For example, the same three songs with the
                        // second newly unlocked trigger a rebuild, while an identical reply keeps
                        // the existing rows.
                        bool isRemove = false;
                        if(proto.CourseList.Count != CourseList.Count)
                        {
                            isRemove = true;
                        }
                        if(!isRemove)
                        {
                            for (int j = 0; j < proto.CourseList.Count; j++)
                            {
                                if (CourseList[j].styleName.CompareTo(proto.CourseList[j].styleName) != 0 || CourseList[j].pass != proto.CourseList[j].pass || CourseList[j].unlock != proto.CourseList[j].unlock)
                                {
                                    isRemove = true;
                                }
                            }
                        }
                        // Replaced on every reply, so the next comparison is made against this
                        // reply even when no rebuild happened.
                        CourseList = proto.CourseList;
                        if (isRemove)
                        {
                            RemoveAllChild(ContainerCourse);
                        }
                        // When nothing changed, this loop creates nothing and the current rows
                        // stay.
                        for (int i = 0; i < proto.CourseList.Count; i++)
                        {
                            if (isRemove)
                            {
                                // Each new row is a copy of the loaded prefab, keeps unit scale
                                // under the container and reports clicks to OnCourseClick.
                                GameObject itemgo = Instantiate(go);
                                itemgo.transform.SetParent(ContainerCourse);
                                itemgo.transform.localScale = Vector3.one;
                                itemgo.GetComponent<UIHitNailMusicNameItem>().Init(proto.CourseList[i], OnCourseClick);
                            }
                        }
                    });

                }
                else
                {
                    // An empty reply clears both the stored list and the rows before the tip is
                    // shown.
                    CourseList.Clear();
                    RemoveAllChild(ContainerCourse);
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameList.DataUnvalid"), 1);
                }
            });
        });
    }

    private void OnCourseClick(RetHitNailListProto.CourseItem item)
    {
        // A locked song only shows a tip and leaves the cache unchanged.
        if (!item.unlock)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameList.SongNotUnlocked"), 1f);
            return;
        }
        // Clicks are ignored while a game is running; the result form clears this flag when it
        // returns to the list.
        if (GameEntry.Data.Cache.PlayingGame)
        {
            return;
        }
        // The previous run's hit data is cleared before the new song's id, name and URLs are
        // cached for the loading form.
        GameEntry.Data.Cache.CurrentHitNailData.Reset();
        GameEntry.Data.Cache.PlayingGame = true;
        GameEntry.Data.Cache.MusicId = item.id;
        GameEntry.Data.Cache.MusicName = item.styleName;
        GameEntry.Data.Cache.MidiFileUrl = item.jsonUrl;
        GameEntry.Data.Cache.MusicFileUrl = item.mp3Url;
        // The loading form gets the MidiFileUrl and MusicFileUrl values through a pooled
        // BaseParams that is reset before use.
        GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(GameEntry.Data.Cache.MidiFileUrl, GameEntry.Data.Cache.MusicFileUrl));
    }
}
