/*
 * Shows the outcome of a finished hit-nail run from the data in the shared cache and plays success
 * or failure voice clips. OnOpen fills the texts and stars, then sends two requests. One records
 * the run, and its reply is parsed but otherwise unused. The other asks for the song's ranking,
 * which OnMusicRankList turns into rows. Closing through the top or close button clears the
 * PlayingGame flag, stops audio and returns to the course list.
 */
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIHitNailResultForm : UIFormBase, ILoadSprite
{
    [SerializeField]
    private Text MusicName;

    [SerializeField]
    private Text Score;

    [SerializeField]
    private Text Passrate;

    [SerializeField]
    private Text TxtPassrate;

    [SerializeField]
    private Text TxtMusic;

    [SerializeField]
    private Image[] ListStar;

    [SerializeField]
    private Sprite ImgStarLight;

    [SerializeField]
    private Sprite ImgStarDark;

    [SerializeField]
    private Transform Container;

    [SerializeField]
    private Text TxtMaxCombo;

    [SerializeField]
    private Text TxtPerfect;
    [SerializeField]
    private Text TxtGood;
    [SerializeField]
    private Text TxtMiss;

    [SerializeField]
    private Text Title;

    [SerializeField]
    private Image ImageInfo;
    [SerializeField]
    private Image ImageResult;
    [SerializeField]
    private Image ImageRanking;
    [SerializeField]
    private Sprite SpriteInfo;
    [SerializeField]
    private Sprite SpriteResult;
    [SerializeField]
    private Sprite SpriteRanking;

    /// <summary>
    /// Pass-rate thresholds for the stars, in order; a star lights when the rate is at least its
    /// threshold. With a rate of 91, the first three stars light and the last two stay dark.
    /// </summary>
    int[] PassRates = new int[] { 26, 56, 90, 93, 96 };

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        GameEntry.Audio.SetNull();
        // For English, the three header images switch to the sprites set in the inspector; other
        // languages keep the images as they are.
        if (GameEntry.Localization.CurrLanguage == Language.English)
        {
            ImageInfo.sprite = SpriteInfo;
            ImageResult.sprite = SpriteResult;
            ImageRanking.sprite = SpriteRanking;
        }
        Score.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score + "/" + GameEntry.Data.Cache.CurrentHitNailData.TotalScore);
        MusicName.SetText(GameEntry.Data.Cache.MusicName);
        TxtMaxCombo.SetText("X" + GameEntry.Data.Cache.CurrentHitNailData.MaxComboCount);
        TxtPerfect.SetText("" + GameEntry.Data.Cache.CurrentHitNailData.PerfectCount);
        TxtGood.SetText("" + GameEntry.Data.Cache.CurrentHitNailData.GoodCount);
        // Misses and errors are shown together, so 3 misses and 1 error give "3+1".
        TxtMiss.SetText(string.Format("{0}+{1}", GameEntry.Data.Cache.CurrentHitNailData.MissCount, GameEntry.Data.Cache.CurrentHitNailData.ErrorCount));
        
        int passRate = GameEntry.Data.Cache.CurrentHitNailData.PassRate;
        Passrate.SetText(passRate + "%");
        TxtPassrate.SetText(GameEntry.Localization.GetString("GameResult.PassRate"));
        // A pass rate of 90 or more counts as success, the same value as the third threshold in
        // PassRates.
        if (passRate >= 90)
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Success")); 
            string[] voiceClips = new string[] { "TaiBangLe", "GuoGuanChengGong", "GongXiGuoguan", "WanMeiTongGuan" };
            // Random.Range with int bounds excludes the maximum, so any of the four clips can be
            // picked; the fixed effect is started right after it.
            GameEntry.Audio.PlayEFM(voiceClips[UnityEngine.Random.Range(0, voiceClips.Length)]);
            GameEntry.Audio.PlayEFM("LastSuccess");
        }
        else
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Failed"));
            string[] voiceClips = new string[] { "ZheCi", "ShiBai" };
            GameEntry.Audio.PlayEFM(voiceClips[UnityEngine.Random.Range(0, voiceClips.Length)]);
            GameEntry.Audio.PlayEFM("Failed");

        }
        // The loop stops at the shorter of the star images and the thresholds, so any extra star
        // keeps its current sprite.
        for (int i = 0; i < ListStar.Length && i < PassRates.Length; i++)
        {
            if (PassRates[i] <= passRate)
            {
                ListStar[i].sprite = ImgStarLight;
            }
            else
            {
                ListStar[i].sprite = ImgStarDark;
            }
        }
        float bpm = GameEntry.Data.Cache.CurrNoteData.bpm;
        // The run is recorded with its score, pass rate, time cast to int, the current note data's
        // bpm and the hit count; nothing is done with the parsed reply.
        GameEntry.Http.SendProto(new AddHitNailRecordProto
        {
            StyleCurriculumId = GameEntry.Data.Cache.MusicId,
            Fraction = GameEntry.Data.Cache.CurrentHitNailData.Score,
            PassRate = GameEntry.Data.Cache.CurrentHitNailData.PassRate,
            Time = (int)GameEntry.Data.Cache.CurrentHitNailData.Time,
            Bpm = bpm,
            Hits = GameEntry.Data.Cache.CurrentHitNailData.HitedCount,
            Type = (int)GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType,
        }, (HttpCallBackArgs args) => {
            args.Pass((string value) => {
                RetAddHitNailRecordProto.GetEntity(value, (RetAddHitNailRecordProto proto) => {
                });
            });
        });
        // Asks for the ranking of this song and course type for the signed-in account.
        GameEntry.Http.SendProto(new HitNailResultProto
        {
            UserId = GameEntry.Data.User.AccountId,
            MusicId = GameEntry.Data.Cache.MusicId,
            Type = (int)GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType,
        }, OnMusicRankList);
    }

    private void OnMusicRankList(HttpCallBackArgs args)
    {
        // The reply is dropped if the form was hidden before it arrived, so no rows are built on a
        // closed form.
        if(!gameObject.activeSelf)
        {
            return;
        }
        args.Pass((string value) =>
        {
            RetHitNailResultProto.GetEntity(value, (RetHitNailResultProto proto) =>
            {
                // Old rows are removed before the size is checked, so an empty ranking leaves the
                // container empty and shows a tip.
                RemoveAllChild(Container);
                if (proto.Size > 0)
                {
                    string[] itemStrs = new string[] { "UIHitNailResultRankingItem" };
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, itemStrs[0], (GameObject itemgo) =>
                    {
                        if (itemgo == null)
                        {
                            GameEntry.LogError("item " + itemStrs[0] + " " + GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }
                        for (int i = 0; i < proto.HitNailRankList.Count; i++)
                        {
                            GameObject itemRank = Instantiate(itemgo);
                            itemRank.transform.SetParent(Container);
                            itemRank.transform.localScale = Vector3.one;
                            // The second argument marks the row that belongs to the signed-in
                            // account.
                            itemRank.GetComponent<UIHitNailResultRankingItem>().Init(proto.HitNailRankList[i], proto.HitNailRankList[i].uid == GameEntry.Data.User.AccountId);

                        }
                    });
                }
                else
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameResult.RankingEmpty"), 1f);
                }
            });
        });
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        string name = go.name;
        // Both buttons leave the result screen the same way; clearing PlayingGame lets
        // OnCourseClick on the list form start a new game.
        if (name == "top" || name == "BtnClose")
        {
            GameEntry.Data.Cache.PlayingGame = false;
            GameEntry.Audio.StopAllAudio();
            GameEntry.UI.CloseUIForm(UIFormId.UI_HitNailGame, null);
            GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailList, null);
        }
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }
}
