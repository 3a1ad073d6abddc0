/*
 * Drives a ranking screen made of four parts: a column of category buttons, a row of tabs for the
 * chosen category, a header row with the player's own standing, and a scrolling list of other
 * players. OnOpen builds the category entries (GameTypeList) and one tab group per category
 * (TabList), both indexed by RankSelectId, and then loads the first category. A category click
 * resets the tabs and GameLevel and reloads the list. A tab click takes GameLevel from the tab and
 * reloads, either as a ranking or as a per-item list when the tab is marked single. Each server
 * reply clears rankingView and instantiates row prefabs loaded by name. Clicking a per-item row
 * drills into that item's ranking, and the return button uses GameRetrunType to go back to the
 * per-item list.
 */
using PridaVia;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ranking form whose state is kept in GameLevel and GameRetrunType between clicks, so every reload
/// reads whatever the last category or tab click left there.
/// </summary>
public class UIRankingForm : UIFormBase, ILoadSprite
{
    /// <summary>
    /// TxtTitle1 to TxtTitle5 are the column headings; SetTitle rewrites them for ranking mode or
    /// per-item mode, and the CourseType 1 and hit-nail replies overwrite headings 3 and 4 again.
    /// </summary>
    [SerializeField] Text TxtTitle1;
    [SerializeField] Text TxtTitle2;
    [SerializeField] Text TxtTitle3;
    [SerializeField] Text TxtTitle4;
    [SerializeField] Text TxtTitle5;
    [SerializeField] Text TxtRankingTitle;
    /// <summary>
    /// ImgRanking, TxtRanking, ImgVIP, TxtNotOnRank, TxtNick, TxtCourseLevel, TxtCourseName and
    /// TxtFraction form the header row, filled from entry 0 of each ranking reply.
    /// </summary>
    [SerializeField] Image ImgRanking;
    [SerializeField] Text TxtRanking;
    [SerializeField] Image ImgVIP;
    [SerializeField] Text TxtNotOnRank;
    [SerializeField] Text TxtNick;
    [SerializeField] Text TxtCourseLevel;
    [SerializeField] Text TxtCourseName;
    [SerializeField] Text TxtFraction;
    [SerializeField] Text TxtPKList;

    /// <summary>
    /// Container for the category buttons; UpdateRankSelectList empties it and refills it.
    /// </summary>
    [SerializeField] Transform rankingSelectView;
    /// <summary>
    /// Container for the tab buttons of the current category; UpdateTabList rebuilds it on each
    /// category change.
    /// </summary>
    [SerializeField] Transform rankTabView;
    /// <summary>
    /// Container for the list rows; every reply handler clears it before adding rows.
    /// </summary>
    [SerializeField] Transform rankingView;

    /// <summary>
    /// Rank badges: index 0 is the plain badge drawn behind a numeric rank, and indices 1 to 3 are
    /// used directly for ranks 1 to 3, so at least four sprites must be assigned.
    /// </summary>
    [SerializeField] Sprite[] Sprites;

    [SerializeField] Button btnReturn;

    /// <summary>
    /// GameType of the category whose per-item list was left for a drill-down view; -1 means there
    /// is no per-item list to return to.
    /// </summary>
    [SerializeField] public int GameRetrunType;
    /// <summary>
    /// Level sent with the next ranking request. Its meaning depends on the category: a LevelId for
    /// RankProto, a DateType string for challenges, or the switch between hit-nail types 1 and 2.
    /// </summary>
    public int GameLevel;
    /// <summary>
    /// Category entries; each entry's RankSelectId must equal its position, because
    /// OnRankSelectClick and OnRankTabClick index this list with that id.
    /// </summary>
    [SerializeField] public List<RetRankProto.RankProtoItem> GameTypeList;

    /// <summary>
    /// One list of tab definitions per category, in RankSelectId order. The GameLevel of a tab
    /// becomes GameLevel when it is clicked, and its bIsSingle flag chooses per-item mode.
    /// </summary>
    List<List<RankingInfo>> TabList;

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // Recreated on every open, so groups from an earlier open are not appended to again.
        TabList = new List<List<RankingInfo>>();
        TxtRankingTitle.SetText(GameEntry.Localization.GetString("Ranking.Title"));
        TxtNotOnRank.SetText(GameEntry.Localization.GetString("ResultRanking.Unlisted"));
        TxtPKList.SetText(GameEntry.Localization.GetString("Ranking.PKList"));
        //通关课程
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        // Group 1, for the speed category; its levels of 30 to 300 match the durations named by
        // the keys.
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.30s"), 30, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.1min"), 60, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.1min30s"), 90, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.2min"), 120, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.2min30s"), 150, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.3min"), 180, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.4min"), 240, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.5min"), 300, false)
        });
        //节奏模式
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.Primary"), 1, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.Middle"), 2, false),
            new RankingInfo(GameEntry.Localization.GetString("PKCourse.High"), 3, false)
        });
        //耐力模式
        TabList.Add(new List<RankingInfo>() 
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed80"), 80, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed100"), 100, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed120"), 120, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed140"), 140, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed180"), 180, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed200"), 200, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Speed250"), 250, false)
        });
        //高手榜
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        // Groups 5 to 8 repeat the score-sum and per-item pair used by groups 0 and 4.
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Ranking.ScoreSum"), 0, false),
            new RankingInfo(GameEntry.Localization.GetString("Ranking.Song"), 1, true)
        });
        //挑战赛
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Challenge.WeekRank"), 1, false),
            new RankingInfo(GameEntry.Localization.GetString("Challenge.MonthRank"), 2, false),
            new RankingInfo(GameEntry.Localization.GetString("Challenge.SeasonRank"), 3, false)
        });
        //挑战赛
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo(GameEntry.Localization.GetString("Challenge.WeekRank"), 1, false),
            new RankingInfo(GameEntry.Localization.GetString("Challenge.MonthRank"), 2, false),
            new RankingInfo(GameEntry.Localization.GetString("Challenge.SeasonRank"), 3, false)
        });
        // Group 11 belongs to the entry with CourseType 4. Its levels 0 and 1 are later turned
        // into hit-nail request types 1 and 2.
        TabList.Add(new List<RankingInfo>()
        {
            new RankingInfo("练耳模式", 0, false),
            new RankingInfo("视奏模式",1, false)
        });

        // Fills GameTypeList at once; only the button prefabs load in a callback. It must
        // therefore run before GameTypeList[0] is read below.
        UpdateRankSelectList();
        // Shows the tabs of category 0, which matches the category loaded just below.
        UpdateTabList(0);

        // Opening requests the first category as a ranking with LevelId 1, and clears any
        // drill-down left from a previous open.
        GameLevel = 1;
        GameRetrunType = -1;
        
        UpdateRankList(GameTypeList[0], false);

        // The form is reused, so the listener of an earlier open goes first.
        btnReturn.GetComponent<Button>().onClick.RemoveAllListeners();
        // Reloads the per-item list of the category recorded in GameRetrunType, then clears the
        // marker and hides the button. With GameRetrunType at -1 the click only hides the button.
        btnReturn.GetComponent<Button>().onClick.AddListener(() => {

            if (GameRetrunType != -1) 
            {
                // Every entry whose GameType equals the recorded value triggers a reload in
                // per-item mode.
                for (int i = 0; i < GameTypeList.Count; i++) 
                {
                    if (GameRetrunType == GameTypeList[i].GameType)
                    {
                        UpdateRankList(GameTypeList[i], true);
                    }
                }
            }
            GameRetrunType = -1;
            btnReturn.gameObject.SetActive(false);
        });

        // The not-on-rank note and the return button start hidden; ranking replies and
        // UpdateRankListLevel2 show them when they apply.
        TxtNotOnRank.gameObject.SetActive(false);
        btnReturn.gameObject.SetActive(false);
    }

    private void UpdateRankSelectList() {
        // GameTypeList is a serialized field reused across opens, so it is emptied first and fills
        // with exactly the entries below, with no duplicates.
        GameTypeList.Clear();
        RemoveAllChild(rankingSelectView);

        // Each entry gets a RankSelectId equal to its position and a CourseType of 1 for
        // pass-course or 2 for most others. UpdateRankList branches on both values.
        RetRankProto.RankProtoItem itemPassCourse = default;
        itemPassCourse.RankSelectId = 0;
        itemPassCourse.CourseType = 1;
        itemPassCourse.GameType = 1;
        itemPassCourse.rankSelectName = GameEntry.Localization.GetString("Ranking.PassCourse");
        GameTypeList.Add(itemPassCourse);

        RetRankProto.RankProtoItem itemSpeed = default;
        itemSpeed.RankSelectId = 1;
        itemSpeed.CourseType = 2;
        itemSpeed.GameType = (int)PkCourse.Speed;
        itemSpeed.rankSelectName = GameEntry.Localization.GetString("PKCourse.SpeedTitle");
        GameTypeList.Add(itemSpeed);

        RetRankProto.RankProtoItem itemRhythm = default;
        itemRhythm.RankSelectId = 2;
        itemRhythm.CourseType = 2;
        itemRhythm.GameType = (int)PkCourse.Rhythm;
        itemRhythm.rankSelectName = GameEntry.Localization.GetString("PKCourse.RhythmTitle");
        GameTypeList.Add(itemRhythm);

        RetRankProto.RankProtoItem itemEndurance = default;
        itemEndurance.RankSelectId = 3;
        itemEndurance.CourseType = 2;
        itemEndurance.GameType = (int)PkCourse.Endurance;
        itemEndurance.rankSelectName = GameEntry.Localization.GetString("PKCourse.EnduranceTitle");
        GameTypeList.Add(itemEndurance);

        RetRankProto.RankProtoItem itemMaster = default;
        itemMaster.RankSelectId = 4;
        itemMaster.CourseType = 2;
        itemMaster.GameType = (int)PersonCourse.Master;
        itemMaster.rankSelectName = GameEntry.Localization.GetString("PersonCourse.Master");
        GameTypeList.Add(itemMaster);

        RetRankProto.RankProtoItem itemChampion = default;
        itemChampion.RankSelectId = 5;
        itemChampion.CourseType = 2;
        itemChampion.GameType = (int)PersonCourse.Champion;
        itemChampion.rankSelectName = GameEntry.Localization.GetString("PersonCourse.Champion");
        GameTypeList.Add(itemChampion);

        RetRankProto.RankProtoItem itemGrade = default;
        itemGrade.RankSelectId = 6;
        itemGrade.CourseType = 2;
        itemGrade.GameType = (int)PersonCourse.Grade;
        itemGrade.rankSelectName = GameEntry.Localization.GetString("PersonCourse.Grade");
        GameTypeList.Add(itemGrade);

        RetRankProto.RankProtoItem itemHanqi = default;
        itemHanqi.RankSelectId = 7;
        itemHanqi.CourseType = 2;
        itemHanqi.GameType = (int)PersonCourse.Hanqi;
        itemHanqi.rankSelectName = GameEntry.Localization.GetString("PersonCourse.Hanqi");
        GameTypeList.Add(itemHanqi);

        RetRankProto.RankProtoItem itemOrganization = default;
        itemOrganization.RankSelectId = 8;
        itemOrganization.CourseType = 2;
        itemOrganization.GameType = (int)PersonCourse.Oganization;
        itemOrganization.rankSelectName = GameEntry.Localization.GetString("PersonCourse.Oganization");
        GameTypeList.Add(itemOrganization);

        RetRankProto.RankProtoItem itemSpeedPk = default;
        itemSpeedPk.RankSelectId = 9;
        itemSpeedPk.CourseType = 2;
        // The two challenge entries take their GameType from CourseType.Speed and
        // CourseType.Rhythm, the same values UpdateRankList chooses between for
        // ChallengeRankProto.
        itemSpeedPk.GameType = CourseType.Speed;
        itemSpeedPk.rankSelectName = GameEntry.Localization.GetString("Challenge.SpeedPK");
        GameTypeList.Add(itemSpeedPk);

        RetRankProto.RankProtoItem itemRhythmPk = default;
        itemRhythmPk.RankSelectId = 10;
        itemRhythmPk.CourseType = 2;
        itemRhythmPk.GameType = CourseType.Rhythm;
        itemRhythmPk.rankSelectName = GameEntry.Localization.GetString("Challenge.RhythmPK");
        GameTypeList.Add(itemRhythmPk);

        // The hit-nail entry sets no GameType, so that field keeps its default value. It is
        // reached through RankSelectId 11 rather than through its GameType.
        RetRankProto.RankProtoItem itemHitNail = default;
        itemHitNail.RankSelectId = 11;
        itemHitNail.CourseType = 4;
        itemHitNail.rankSelectName = "打钉子";
        GameTypeList.Add(itemHitNail);

        // Buttons are created once the prefab loads, one for each entry in list order. Each button
        // receives its entry and OnRankSelectClick as its click handler.
        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIRankSelectItem", go =>
        {
            // If the prefab is missing, an error is logged and no buttons are created.
            if (go == null)
            {
                GameEntry.LogError("item UIRankSelectItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                return;
            }
            for (int i = 0; i < GameTypeList.Count; i++)
            {
                GameObject itemGo = Instantiate(go);
                itemGo.transform.SetParent(rankingSelectView);
                itemGo.transform.localScale = Vector3.one;
                itemGo.GetComponent<UIRankSelectItem>().Init(GameTypeList[i],OnRankSelectClick);
            }
        });
    }

    /// <summary>
    /// Rebuilds the tab row for tab group index. Each tab gets a 1-based position, the group index,
    /// its label, its level, its single flag and OnRankTabClick.
    /// </summary>
    private void UpdateTabList(int index) {
        RemoveAllChild(rankTabView);
        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIRankTabItem", go =>
        {
            if (go == null)
            {
                GameEntry.LogError("item UIRankTabItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                return;
            }
            // Positions run from 1 to Count while entries are read at i - 1. For example, group 2
            // has three tabs, so positions 1, 2 and 3 read entries 0, 1 and 2.
            for (int i = 1;i< TabList[index].Count + 1; i++)
            {
                GameObject itemGo = Instantiate(go);
                itemGo.transform.SetParent(rankTabView);
                itemGo.transform.localScale = Vector3.one;
                itemGo.GetComponent<UIRankTabItem>().Init(i, index, TabList[index][i - 1].Text, TabList[index][i - 1].GameLevel, TabList[index][i - 1].bIsSingle, OnRankTabClick);
            }
        });
    }

    /// <summary>
    /// Loads rankings for selectItem. When isSingle is false, the request depends on RankSelectId:
    /// 0 to 8 use RankProto, 9 and 10 use ChallengeRankProto, 11 uses HitNailRankProto. When
    /// isSingle is true, SingleListProto returns per-item rows.
    /// </summary>
    private void UpdateRankList(RetRankProto.RankProtoItem selectItem,bool isSingle) {
        // Headings are set before the request is sent, so they change right away while the rows
        // change only when the reply arrives.
        SetTitle(isSingle);
        if (!isSingle)
        {
            if (selectItem.RankSelectId != 9 && selectItem.RankSelectId != 10 && selectItem.RankSelectId != 11 && selectItem.RankSelectId != 12) 
            {
                // GameLevel goes out as LevelId, so the level of the last clicked tab picks which
                // ranking the server returns.
                GameEntry.Http.SendProto(new RankProto { CourseType = selectItem.CourseType, GameType = selectItem.GameType, LevelId = GameLevel },(args) => {
                    args.Pass((value) => {
                        RetRankProto.GetEntity(value, (proto) => {
                            // On every reply the old rows are cleared. If the reply has no
                            // entries, the list stays empty and the header row is left untouched.
                            RemoveAllChild(rankingView);
                            if (proto.Size > 0)
                            {
                                GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIRankingItem", go =>
                                {
                                    if (go == null)
                                    {
                                        GameEntry.LogError("item UIRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                        return;
                                    }
                                    if (proto.Size > 0)
                                    {
                                        // Entry 0 is treated as the player's own row and fills the
                                        // header; only entries from 1 on become list rows.
                                        RetRankProto.RankItem info = proto.RankList[0];
                                        //我的排名
                                        if (!proto.OnRank)
                                        {
                                            TxtNotOnRank.gameObject.SetActive(true);
                                            ImgRanking.gameObject.SetActive(false);
                                            TxtRanking.gameObject.SetActive(false);
                                        }
                                        else
                                        {
                                            TxtNotOnRank.gameObject.SetActive(false);
                                            ImgRanking.gameObject.SetActive(true);
                                            // Ranks 1 to 3 show their own badge sprite with no
                                            // number. Any other rank shows badge 0 with the number
                                            // on top, for example rank 7 gives Sprites[0] and the
                                            // text 7.
                                            if (info.rankPosition == 1 || info.rankPosition == 2 || info.rankPosition == 3)
                                            {
                                                ImgRanking.SetImage(Sprites[info.rankPosition]);
                                                TxtRanking.gameObject.SetActive(false);
                                            }
                                            else 
                                            {
                                                ImgRanking.SetImage(Sprites[0]);
                                                TxtRanking.gameObject.SetActive(true);
                                                TxtRanking.SetText(info.rankPosition);
                                            }
                                        }
                                        
                                        //我的通关课程
                                        if (selectItem.CourseType == 1)
                                        {
                                            // For CourseType 1 the header also shows the player's
                                            // highest course level, turned into a localized name
                                            // by GetMaxCourse, and the course name.
                                            TxtTitle3.SetText(GameEntry.Localization.GetString("Ranking.PassCourse"));
                                            TxtTitle4.SetText(GameEntry.Localization.GetString("Ranking.CourseLevel"));
                                            TxtCourseLevel.SetText(GetMaxCourse(info.maxCourse));
                                            TxtCourseName.SetText(info.courseName);
                                        }
                                        else 
                                        {
                                            // Every other category clears the course fields and
                                            // headings 3 and 4 so values from a pass-course view
                                            // do not remain.
                                            TxtCourseLevel.SetText("");
                                            TxtCourseName.SetText("");
                                            TxtTitle3.SetText("");
                                            TxtTitle4.SetText("");
                                        }
                                        //是否会员
                                        ImgVIP.gameObject.SetActive(false);
                                        if (info.vip == 1) 
                                        {
                                            ImgVIP.gameObject.SetActive(true);
                                        }
                                        TxtNick.SetText(info.userName);
                                        TxtFraction.SetText(info.fraction);
                                    }

                                    // A reply with Size 1 fills only the header and adds no rows.
                                    for (int i = 1; i < proto.Size; i++)
                                    {
                                        RetRankingUserProto.RankingItem item = default;
                                        item.rankPosition = proto.RankList[i].rankPosition;
                                        item.name = proto.RankList[i].userName;
                                        item.fraction = proto.RankList[i].fraction;
                                        item.courseName = "";
                                        if (selectItem.CourseType == 1)
                                        {
                                            // Only pass-course rows carry a level and course name;
                                            // other categories leave courseName empty.
                                            item.levelId = proto.RankList[i].maxCourse;
                                            item.courseName = proto.RankList[i].courseName;
                                        }
                                        GameObject itemGo = Instantiate(go);
                                        itemGo.transform.SetParent(rankingView);
                                        itemGo.transform.localScale = Vector3.one;
                                        itemGo.GetComponent<UIRankingItem>().Init(item, proto.RankList[i].vip);
                                    }

                                });
                            }

                        }
                            );
                    });
                });
            }
            else 
            {
                // RankSelectId 9 asks for the speed challenge and 10 for the rhythm challenge,
                // both with CourseType 2.
                if (selectItem.RankSelectId == 9 || selectItem.RankSelectId == 10)
                {
                    int gameType = CourseType.Speed;
                    if (selectItem.RankSelectId == 10) 
                    {
                        gameType = CourseType.Rhythm;
                    }
                    // For challenges GameLevel is sent as the DateType string; the challenge tabs
                    // set it to 1, 2 or 3.
                    GameEntry.Http.SendProto(new ChallengeRankProto { CourseType = 2, GameType = gameType, DateType = GameLevel.ToString() }, (args) => {
                        args.Pass((value) => {
                            RetChallengeRankProto.GetEntity(value, (proto) => {
                                RemoveAllChild(rankingView);
                                if (proto.Size > 0)
                                {
                                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIChallengeRankingItem", go =>
                                    {
                                        if (go == null)
                                        {
                                            GameEntry.LogError("item UIChallengeRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                            return;
                                        }
                                        if (proto.Size > 0)
                                        {
                                            // The challenge reply uses the same layout, with the
                                            // player's row at index 0, but has no course fields,
                                            // so those are cleared.
                                            RetChallengeRankProto.ChallengeRankItem info = proto.ChallengeRankList[0];
                                            //我的排名
                                            if (!proto.OnRank)
                                            {
                                                TxtNotOnRank.gameObject.SetActive(true);
                                                ImgRanking.gameObject.SetActive(false);
                                                TxtRanking.gameObject.SetActive(false);
                                            }
                                            else
                                            {
                                                TxtNotOnRank.gameObject.SetActive(false);
                                                ImgRanking.gameObject.SetActive(true);
                                                if (info.rankPosition == 1 || info.rankPosition == 2 || info.rankPosition == 3)
                                                {
                                                    ImgRanking.SetImage(Sprites[info.rankPosition]);
                                                    TxtRanking.gameObject.SetActive(false);
                                                }
                                                else
                                                {
                                                    ImgRanking.SetImage(Sprites[0]);
                                                    TxtRanking.gameObject.SetActive(true);
                                                    TxtRanking.SetText(info.rankPosition);
                                                }
                                            }
                                            //是否会员
                                            ImgVIP.gameObject.SetActive(false);
                                            if (info.vip == 1)
                                            {
                                                ImgVIP.gameObject.SetActive(true);
                                            }
                                            TxtCourseLevel.SetText("");
                                            TxtCourseName.SetText("");
                                            TxtNick.SetText(info.userName);
                                            TxtFraction.SetText(info.fraction);
                                        }

                                        // Challenge rows reuse UIRankingItem, filled with rank,
                                        // name and score only.
                                        for (int i = 1; i < proto.Size; i++)
                                        {
                                            RetRankingUserProto.RankingItem item = default;
                                            item.rankPosition = proto.ChallengeRankList[i].rankPosition;
                                            item.name = proto.ChallengeRankList[i].userName;
                                            item.fraction = proto.ChallengeRankList[i].fraction;
                                            GameObject itemGo = Instantiate(go);
                                            itemGo.transform.SetParent(rankingView);
                                            itemGo.transform.localScale = Vector3.one;
                                            itemGo.GetComponent<UIRankingItem>().Init(item, proto.ChallengeRankList[i].vip);
                                        }

                                    });
                                }

                            }
                                );
                        });
                    });
                }
                else if (selectItem.RankSelectId == 11) 
                {
                    // Tab level 0 gives request type 1, and any other level gives type 2. The
                    // second tab of group 11 has level 1, so it requests type 2.
                    int hitNailType = 0;
                    if (GameLevel == 0)
                    {
                        hitNailType = 1;
                    }
                    else 
                    {
                        hitNailType = 2;
                    }

                    // The hit-nail reply uses its own item list and a separate
                    // UIHitNailRankingItem row prefab.
                    GameEntry.Http.SendProto(new HitNailRankProto { Type = hitNailType }, (args) => {
                        args.Pass((value) => {
                            RetHitNailRankProto.GetEntity(value, (proto) => {
                                RemoveAllChild(rankingView);
                                if (proto.Size > 0)
                                {
                                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIHitNailRankingItem", go =>
                                    {
                                        if (go == null)
                                        {
                                            GameEntry.LogError("item UIHitNailRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                            return;
                                        }
                                        if (proto.Size > 0)
                                        {
                                            RetHitNailRankProto.HitNailRankItem info = proto.HitNailRankList[0];
                                            //我的排名
                                            if (!proto.OnRank)
                                            {
                                                TxtNotOnRank.gameObject.SetActive(true);
                                                ImgRanking.gameObject.SetActive(false);
                                                TxtRanking.gameObject.SetActive(false);
                                            }
                                            else
                                            {
                                                TxtNotOnRank.gameObject.SetActive(false);
                                                ImgRanking.gameObject.SetActive(true);
                                                if (info.rankPosition == 1 || info.rankPosition == 2 || info.rankPosition == 3)
                                                {
                                                    ImgRanking.SetImage(Sprites[info.rankPosition]);
                                                    TxtRanking.gameObject.SetActive(false);
                                                }
                                                else
                                                {
                                                    ImgRanking.SetImage(Sprites[0]);
                                                    TxtRanking.gameObject.SetActive(true);
                                                    TxtRanking.SetText(info.rankPosition);
                                                }
                                            }
                                            //是否会员
                                            ImgVIP.gameObject.SetActive(false);
                                            if (info.vip == 1)
                                            {
                                                ImgVIP.gameObject.SetActive(true);
                                            }

                                            // Heading 4 gets a fixed label here, and the course
                                            // name column shows curriculumName.
                                            TxtTitle4.SetText("通关课程");
                                            TxtCourseLevel.SetText("");
                                            TxtCourseName.SetText(info.curriculumName);
                                            TxtNick.SetText(info.userName);
                                            TxtFraction.SetText(info.fraction);
                                        }

                                        for (int i = 1; i < proto.Size; i++)
                                        {
                                            // Rows are copied into the RetHitNailResultProto item
                                            // type, which UIHitNailRankingItem.Init takes.
                                            RetHitNailResultProto.HitNailRankItem item = default;
                                            item.rankPosition = proto.HitNailRankList[i].rankPosition;
                                            item.name = proto.HitNailRankList[i].userName;
                                            item.fraction = proto.HitNailRankList[i].fraction;
                                            item.curriculumName = proto.HitNailRankList[i].curriculumName;
                                            GameObject itemGo = Instantiate(go);
                                            itemGo.transform.SetParent(rankingView);
                                            itemGo.transform.localScale = Vector3.one;
                                            itemGo.GetComponent<UIHitNailRankingItem>().Init(item, proto.HitNailRankList[i].vip);
                                        }

                                    });
                                }

                            }
                                );
                        });
                    });
                }
            }
            
        }
        else 
        {
            // Per-item mode asks for page 1 with up to 1000 rows for the category's GameType;
            // GameLevel is not sent.
            GameEntry.Http.SendProto(new SingleListProto { GameType = selectItem.GameType, Page = 1, Limit = 1000 }, (args) => {
                args.Pass((value) => {
                    RetSingleListProto.GetEntity(value, (proto) => {
                        RemoveAllChild(rankingView);
                        if (proto.Size > 0)
                        {
                            GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIRankingSingleItem", go =>
                            {
                                if (go == null)
                                {
                                    GameEntry.LogError("item UIRankingSingleItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                    return;
                                }
                                // This list has no player row, so every entry from index 0 becomes
                                // a row.
                                for (int i = 0; i < proto.Size; i++)
                                {
                                    GameObject itemGo = Instantiate(go);
                                    itemGo.transform.SetParent(rankingView);
                                    itemGo.transform.localScale = Vector3.one;
                                    if (selectItem.CourseType == 1)
                                    {
                                        // Pass-course rows get a localized fixed type label, while
                                        // other categories pass each row's courseTypeName. Every
                                        // row gets UpdateRankListLevel2 as its click handler.
                                        itemGo.GetComponent<UIRankingSingleItem>().Init(proto.RankList[i], selectItem, GameEntry.Localization.GetString("Pass Courses"), UpdateRankListLevel2);
                                    }
                                    else 
                                    {
                                        itemGo.GetComponent<UIRankingSingleItem>().Init(proto.RankList[i], selectItem, proto.RankList[i].courseTypeName ,UpdateRankListLevel2);
                                    }
                                }
                            });
                        }
                    }
                        );
                });
            });
        }
    }

    /// <summary>
    /// Drill-down from a per-item row: requests the ranking for singleItem.refId within
    /// selectItem's CourseType and GameType, and shows the result with the same header and row
    /// layout as UpdateRankList.
    /// </summary>
    private void UpdateRankListLevel2(RetSingleListProto.SingleListItem singleItem,RetRankProto.RankProtoItem selectItem) 
    {
        // The return button is shown here; its handler, set in OnOpen, goes back to the per-item
        // list.
        btnReturn.gameObject.SetActive(true);
        // Ranking headings replace the per-item headings before the reply arrives.
        SetTitle(false);
        // RefId names the item picked in the per-item list, so the reply ranks players for that
        // one item.
        GameEntry.Http.SendProto(new RankSingleProto { CourseType = selectItem.CourseType, GameType = selectItem.GameType, RefId = singleItem.refId }, (args) => {
            args.Pass((value) => {
                RetRankSingleProto.GetEntity(value, (proto) => {
                    RemoveAllChild(rankingView);
                    if (proto.Size > 0)
                    {
                        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIRankingItem", go =>
                        {
                            if (go == null)
                            {
                                GameEntry.LogError("item UIRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                return;
                            }
                            if (proto.Size > 0)
                            {
                                // As in the other ranking replies, entry 0 is the player's own row
                                // and fills the header.
                                RetRankSingleProto.RankSingleItem info = proto.RankList[0];
                                //我的排名
                                if (!proto.OnRank)
                                {
                                    TxtNotOnRank.gameObject.SetActive(true);
                                    ImgRanking.gameObject.SetActive(false);
                                    TxtRanking.gameObject.SetActive(false);
                                }
                                else
                                {
                                    TxtNotOnRank.gameObject.SetActive(false);
                                    ImgRanking.gameObject.SetActive(true);
                                    if (info.rankPosition == 1 || info.rankPosition == 2 || info.rankPosition == 3)
                                    {
                                        ImgRanking.SetImage(Sprites[info.rankPosition]);
                                        TxtRanking.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        ImgRanking.SetImage(Sprites[0]);
                                        TxtRanking.gameObject.SetActive(true);
                                        TxtRanking.SetText(info.rankPosition);
                                    }
                                }
                                //是否会员
                                ImgVIP.gameObject.SetActive(false);
                                if (info.vip == 1)
                                {
                                    ImgVIP.gameObject.SetActive(true);
                                }
                                TxtNick.SetText(info.userName);
                                TxtFraction.SetText(info.fraction);
                            }

                            // Remaining entries become UIRankingItem rows with rank, name and
                            // score.
                            for (int i = 1; i < proto.Size; i++)
                            {
                                RetRankingUserProto.RankingItem rankingItem = default;
                                rankingItem.rankPosition = proto.RankList[i].rankPosition;
                                rankingItem.name = proto.RankList[i].userName;
                                rankingItem.fraction = proto.RankList[i].fraction;
                                GameObject itemGo = Instantiate(go);
                                itemGo.transform.SetParent(rankingView);
                                itemGo.transform.localScale = Vector3.one;
                                itemGo.GetComponent<UIRankingItem>().Init(rankingItem, proto.RankList[i].vip);
                            }

                        });
                    }

                }
                    );
            });
        });

        // Set right after the request is sent, not in its reply, so the return button works even
        // before the drill-down data arrives.
        GameRetrunType = selectItem.GameType;
    }

    /// <summary>
    /// Per-item mode sets all five headings and blanks every header field, because that list has no
    /// player row. Ranking mode sets headings 1, 2 and 5 and clears 3 and 4, leaving the header row
    /// for the reply to fill.
    /// </summary>
    private void SetTitle(bool isSingle) 
    {
        if (isSingle)
        {
            TxtTitle1.SetText(GameEntry.Localization.GetString("Ranking.CourseName"));
            TxtTitle2.SetText(GameEntry.Localization.GetString("Ranking.CourseLevel"));
            TxtTitle3.SetText(GameEntry.Localization.GetString("Ranking.Coursename"));
            TxtTitle4.SetText(GameEntry.Localization.GetString("Ranking.Type"));
            TxtTitle5.SetText(GameEntry.Localization.GetString("Ranking.Track"));
            // The badge, VIP mark and not-on-rank note are hidden so no ranking data stays visible
            // above the per-item list.
            ImgRanking.gameObject.SetActive(false);
            ImgVIP.gameObject.SetActive(false);
            TxtRanking.SetText("");
            TxtNotOnRank.gameObject.SetActive(false);
            TxtNick.SetText("");
            TxtCourseLevel.SetText("");
            TxtCourseName.SetText("");
            TxtFraction.SetText("");
        }
        else 
        {
            // Headings 3 and 4 are cleared here; the pass-course and hit-nail replies set them
            // again when they have values for those columns.
            TxtTitle1.SetText(GameEntry.Localization.GetString("Ranking.Rank"));
            TxtTitle2.SetText(GameEntry.Localization.GetString("Ranking.Nickname"));
            TxtTitle3.SetText("");
            TxtTitle4.SetText("");
            TxtTitle5.SetText(GameEntry.Localization.GetString("Ranking.totals"));
        }

    }

    /// <summary>
    /// Maps a maxCourse value onto the four CourseLevel values and returns the matching localized
    /// name.
    /// </summary>
    private string GetMaxCourse(int courseLevel) 
    {
        if (courseLevel == (int)CourseLevel.Initiation) 
        {
            return GameEntry.Localization.GetString("CourseSelect.Initiation");
        }
        else if (courseLevel == (int)CourseLevel.Primary)
        {
            return GameEntry.Localization.GetString("CourseSelect.Primary");
        }
        else if (courseLevel == (int)CourseLevel.Middle)
        {
            return GameEntry.Localization.GetString("CourseSelect.Middle");
        }
        else if (courseLevel == (int)CourseLevel.High)
        {
            return GameEntry.Localization.GetString("CourseSelect.High");
        }
        // A level outside those four gives an empty string, which leaves the level field blank.
        return "";
    }

    /// <summary>
    /// Switches category: hides the return button, rebuilds the tabs for the chosen id, selects
    /// that category's first tab and loads it as a ranking.
    /// </summary>
    private void OnRankSelectClick(RetRankProto.RankProtoItem selectItem) 
    {
        btnReturn.gameObject.SetActive(false);
        // Announces the chosen RankSelectId on CommonEventId.RankSelect, using a pooled parameter
        // object.
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.RankSelect, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(selectItem.RankSelectId));
        // The id also serves as the index into TabList and GameTypeList, which only works while
        // every entry's RankSelectId equals its position.
        UpdateTabList(selectItem.RankSelectId);
        // GameLevel comes from the first tab of the group, for example 80 when id 3 is chosen.
        GameLevel = TabList[selectItem.RankSelectId][0].GameLevel;
        // Announces tab position 1, the 1-based position UpdateTabList gives to the first tab.
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.RankTabSelect, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1));
        // A category click always loads ranking mode, even when the first tab of the group is
        // marked single.
        UpdateRankList(GameTypeList[selectItem.RankSelectId], false);
    }

    /// <summary>
    /// Handles a tab click. indexList[0] is the tab's 1-based position, indexList[1] the category
    /// index, and indexList[2] the tab's level.
    /// </summary>
    private void OnRankTabClick(List<int> indexList,bool IsSingle) 
    {
        btnReturn.gameObject.SetActive(false);
        // GameLevel is updated before the reload so the new request carries the level of the
        // clicked tab.
        GameLevel = indexList[2];
        // The tab position is announced on RankTabSelect, the same event OnRankSelectClick uses
        // for tab 1.
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.RankTabSelect, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(indexList[0]));
        // IsSingle comes from the tab's bIsSingle flag, so a tab marked single shows the per-item
        // list and not a ranking.
        UpdateRankList(GameTypeList[indexList[1]], IsSingle);
    }

}
