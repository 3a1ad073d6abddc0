/*
 * Shows the result screen at the end of a course game, reading every figure from the cached
 * current game data. OnOpen fills the player header, then picks one of two layouts: the rhythm
 * panel, which UpdateRhythmResult fills with counts, pass rate and stars, or the general panel
 * with a skeleton, a score and a title. Either way it then calls UpdateScore, which posts the
 * result as a game record or a challenge record and asks for the top ten ranking. The ranking
 * reply arrives later in OnMusicRankList, which fills Container with row items.
 */
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPkResultForm : UIFormBase, ILoadSprite
{
    [SerializeField] private Text Name;

    [SerializeField] private Text MusicName;

    [SerializeField] private Text Score;

    [SerializeField] private Image Head;

    [SerializeField] private Text TxtMusic;

    [SerializeField] private Transform Container;

    [SerializeField] private Text Title;

    [SerializeField] private Image Border;

    [SerializeField] private Sprite VipBorder;


    [SerializeField] private GameObject Result;

    [SerializeField] private GameObject ResultRhythm;

    [SerializeField] private Text ScoreRhythm;

    [SerializeField] private Text Passrate;

    [SerializeField] private Text TxtPassrate;

    [SerializeField] private Image[] ListStar;

    [SerializeField] private Sprite ImgStarLight;

    [SerializeField] private Sprite ImgStarDark;

    /// <summary>
    /// Pass-rate thresholds in percent, one per star; index i lights ListStar[i]. With the values
    /// 26, 56, 90, 93, 96 a rate of 91 lights three stars.
    /// </summary>
    private int[] PassRates = new int[] { 26, 56, 90, 93, 96 };

    [SerializeField] private Text TxtMaxCombo;

    [SerializeField] private Text TxtPerfect;

    [SerializeField] private Text TxtGood;

    [SerializeField] private Text TxtMiss;

    [SerializeField] private GameObject SkeletonArcher;

    [SerializeField] private GameObject SkeletonArcherChallenge;

    [SerializeField] private GameObject SkeletonSoilder;

    /// <summary>
    /// When the language is English these four images get the sprites below; otherwise they keep
    /// whatever sprite they already have.
    /// </summary>
    [SerializeField] private Image ImageInfo;
    [SerializeField] private Image ImageResult;
    [SerializeField] private Image ImageRhyThmResult;
    [SerializeField] private Image ImageRanking;

    [SerializeField] private  Sprite SpriteInfo;
    [SerializeField] private  Sprite SpriteResult;
    [SerializeField] private  Sprite SpriteRanking;

    /// <summary>
    /// Header text and avatar come first, then the layout for the course type, and UpdateScore runs
    /// last for both layouts.
    /// </summary>
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        if (GameEntry.Localization.CurrLanguage==Language.English)
        {
            ImageInfo.sprite = SpriteInfo;
            ImageResult.sprite = SpriteResult;
            ImageRanking.sprite = SpriteRanking;
            ImageRhyThmResult.sprite = SpriteResult;
        }
        TxtPassrate.SetText(GameEntry.Localization.GetString("GameResult.PassRate"));
        MusicName.SetText(GameEntry.Data.Cache.MusicName);
        Name.SetText(GameEntry.Data.User.AccountEntity.NickName);        
        this.LoadSprite(Head, GameEntry.Data.User.AccountEntity.ImgHead);
        TxtMusic.SetText(GameEntry.Localization.GetString("GameResult.Music"));

        // Only a Vip value of exactly 1 swaps the frame, and SetNativeSize resizes the image to
        // the new sprite.
        if (GameEntry.Data.User.AccountEntity.Vip == 1)
        {
            Border.GetComponent<Image>().sprite = VipBorder;
            Border.SetNativeSize();
        }
        // Rhythm courses use only the rhythm panel, and UpdateRhythmResult sets both the title and
        // the sound effect.
        if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm)
        {
            //PK节奏
            Result.SetActive(false);
            ResultRhythm.SetActive(true);
            UpdateRhythmResult();
        }
        else 
        {
            //闯关模式 速度模式
            if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Speed)
            {
                // Speed and PkSpeed show the same challenge archer; every other type in this
                // branch shows the soldier.
                SkeletonArcher.SetActive(false);
                SkeletonArcherChallenge.SetActive(true);
                SkeletonSoilder.SetActive(false);
            }
            else if(GameEntry.Data.Cache.CurrentPkData.PkCourseType==PkCourse.PkSpeed)
            {
                SkeletonArcher.SetActive(false);
                SkeletonArcherChallenge.SetActive(true);
                SkeletonSoilder.SetActive(false);
            }
            else
            {
                SkeletonArcher.SetActive(false);
                SkeletonArcherChallenge.SetActive(false);
                SkeletonSoilder.SetActive(true);
            }
            // Speed types show progress against the target, such as "8/10"; other types show the
            // bare score.
            if (GameEntry.Data.Cache.CurrentPkData.PkCourseType==PkCourse.Speed|| GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed || GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm)
            {
                Score.SetText((GameEntry.Data.Cache.CurrentPkData.Score).ToString()+"/"+ GameEntry.Data.Cache.CurrentPkData.TotalScore.ToString());
            }
            else
            {
                Score.SetText((GameEntry.Data.Cache.CurrentPkData.Score).ToString());
            }
           
            // A timed type succeeds when Score reaches TotalScore: 10 of 10 succeeds and 9 of 10
            // fails. Every other type gets the neutral "complete" title with the success sound.
            if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Speed || GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm || GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed || GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkRhythm)
            {
                if (GameEntry.Data.Cache.CurrentPkData.Score >= GameEntry.Data.Cache.CurrentPkData.TotalScore)
                {
                    Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Success"));
                    GameEntry.Audio.PlayEFM("LastSuccess");
                }
                else
                {
                    Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Failed"));
                    GameEntry.Audio.PlayEFM("Failed");
                }
            }
            else
            {
                Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Complete"));
                GameEntry.Audio.PlayEFM("LastSuccess");
            }
            // This branch hides the rhythm panel, mirroring the rhythm branch.
            Result.SetActive(true);
            ResultRhythm.SetActive(false);
        }
        
        UpdateScore();
    }
    /// <summary>
    /// Fills the rhythm panel. Success here depends on pass rate, not score, so a full score with a
    /// pass rate under 90 still shows failure.
    /// </summary>
    private void UpdateRhythmResult()
    {
        ScoreRhythm.SetText((GameEntry.Data.Cache.CurrentPkData.Score).ToString() +"/"+ GameEntry.Data.Cache.CurrentPkData.TotalScore.ToString());
        // Combo is prefixed with "X", so a combo of 12 shows as "X12".
        TxtMaxCombo.SetText("X"+GameEntry.Data.Cache.CurrentPkData.MaxComboCount.ToString());
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPkData.PerfectCount.ToString());
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPkData.GoodCount.ToString());
        // Misses and errors stay separate, so 3 misses and 1 error show as "3+1".
        TxtMiss.SetText($"{GameEntry.Data.Cache.CurrentPkData.MissCount}+{GameEntry.Data.Cache.CurrentPkData.ErrorCount}");
        int passRate = GameEntry.Data.Cache.CurrentPkData.PassRate;
        Passrate.SetText(passRate.ToString()+"%");
        // The success cut-off of 90 matches the third star threshold, so a success always lights
        // at least three stars.
        if(passRate >=90)
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Success"));
            GameEntry.Audio.PlayEFM("LastSuccess");
        }
        else
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Failed"));
            GameEntry.Audio.PlayEFM("Failed");
        }
        // Stops at the shorter of the two arrays, so extra stars or thresholds are left as they
        // are.
        for(int i=0;i<ListStar.Length &&i < PassRates.Length;i++)
        {
            if(PassRates[i]<= passRate)
            {
                ListStar[i].sprite = ImgStarLight;
            }
            else
            {
                ListStar[i].sprite = ImgStarDark;
            }
        }
    }
    /// <summary>
    /// Posts the result, then asks for the ranking. Neither request waits for the other, and the
    /// record reply does not hold back the ranking request.
    /// </summary>
    private void UpdateScore()
    {
        // Bpm is only read from note data for Rhythm courses; every other type sends 0.
        float bpm = 0;
        if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm)
        {
            bpm = GameEntry.Data.Cache.CurrNoteData.bpm;
        }
        // Rhythm, Speed and the remaining non-PK types are posted as plain game records, with the
        // enum value as the game type.
        if (GameEntry.Data.Cache.CurrentPkData.PkCourseType!=PkCourse.PkRhythm && GameEntry.Data.Cache.CurrentPkData.PkCourseType!=PkCourse.PkSpeed)
        {
            //闯关成绩
            GameEntry.Http.SendProto(new AddGameRecordProto()
            {
                CourseType = 2,
                GameType = (int)GameEntry.Data.Cache.CurrentPkData.PkCourseType,
                Level = GameEntry.Data.Cache.CurrentPkData.GameLevel,
                CourseId = GameEntry.Data.Cache.CourseId,
                MusicId = GameEntry.Data.Cache.MusicId,
                Fraction = GameEntry.Data.Cache.CurrentPkData.Score,
                PassRate = GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm ? GameEntry.Data.Cache.CurrentPkData.PassRate : 0,
                Time = (int)GameEntry.Data.Cache.CurrentPkData.Time,
                Bpm = bpm,
                Hit = GameEntry.Data.Cache.CurrentPkData.Score,
            }, args =>
            {
                // The reply is checked and decoded, but nothing is read from it.
                RetValue.Pass(args, value =>
                {
                    RetAddGameRecordProto.GetEntity(value, proto =>
                    {

                    });
                });
            });
        }
        else
        {
            // The challenge record numbers the game type as the ranking request does: 3 for PkRhythm
            // and 2 for PkSpeed, the only other type that reaches this branch.
            int gameType = 2;
            if (GameEntry.Data.Cache.CurrentPkData.PkCourseType==PkCourse.PkRhythm)
            {
                gameType = 3;
            }
            //PK成绩
            GameEntry.Http.SendProto(new AddChallengeRecordProto()
            {
                CourseType=2,
                GameType= gameType,
                Level = GameEntry.Data.Cache.CurrentPkData.GameLevel,
                CourseId = GameEntry.Data.Cache.CourseId,
                MusicId = GameEntry.Data.Cache.MusicId,
                Id = GameEntry.Data.Cache.ChallengeId,
                Fraction = GameEntry.Data.Cache.CurrentPkData.Score,
            }, args =>
            {
                // As with the game record, the decoded reply is not used.
                RetValue.Pass(args, value =>
                {
                    RetAddChallengeRecordProto.GetEntity(value, proto =>
                    {

                    });
                });
            });
        }
        //排行榜
        GameEntry.Http.SendProto(new RankProto()
        {
            CourseType = 2,
            GameType = GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkRhythm?3:
                        GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed?2:
                        (int)GameEntry.Data.Cache.CurrentPkData.PkCourseType ,
            LevelId = GameEntry.Data.Cache.CurrentPkData.GameLevel,
            MusicId = GameEntry.Data.Cache.MusicId,
            Limit = 10
        }, OnMusicRankList);
    }
    /// <summary>
    /// Runs when the ranking request returns, which may be after the form has been hidden.
    /// </summary>
    private void OnMusicRankList(HttpCallBackArgs args)
    {
        // A reply that arrives after the form is hidden does nothing, so no rows are added to a
        // closed form.
        if (this.gameObject.activeSelf == false)
        {
            return;
        }
        RetValue.Pass(args, value =>
        {
            RetRankProto.GetEntity(value, proto =>
            {
                // Clears earlier rows first, so a repeated reply replaces the list instead of
                // adding to it.
                RemoveAllChild(Container);
                // An empty ranking opens a tip and adds no rows.
                if (proto.Size>0)
                {
                    // The item prefab loads asynchronously. If it cannot be found, an error is
                    // logged and the list stays empty.
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIResultRankingItem", go =>
                    {
                        if (go == null)
                            GameEntry.LogError("item UIResultRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                        else
                        {
                            // One row per entry in RankList, so the count follows the list, not
                            // Size.
                            for (int i = 0; i < proto.RankList.Count; i++)
                            {
                                GameObject itemGo = Instantiate(go);
                                itemGo.transform.SetParent(Container);
                                itemGo.transform.localScale = Vector3.one;
                                // The second argument flags the row whose userId equals the
                                // logged-in account id, so the player can find their own entry.
                                itemGo.GetComponent<UIResultRankingItem>().SetData(proto.RankList[i],proto.RankList[i].userId==GameEntry.Data.User.AccountId);
                            }
                        }
                    });
                }
                else
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameResult.RankingEmpty"), 1, null); 
                }
                
            });
        });
    }
    /// <summary>
    /// Both buttons leave the same way: they clear the playing flag, stop all audio and close this
    /// form. Buttons with other names only get the base handling.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "top":
                GameEntry.Data.Cache.PlayingGame = false;
                GameEntry.Audio.StopAllAudio();
                GameEntry.UI.CloseUIForm(UIFormId.UI_PkResult);
                break;
            case "BtnClose":
                GameEntry.Data.Cache.PlayingGame = false;
                GameEntry.Audio.StopAllAudio();
                GameEntry.UI.CloseUIForm(UIFormId.UI_PkResult);
                break;
        }
    }
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }
}
