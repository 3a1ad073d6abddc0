/*
 * Shows the result of a finished single-player round from the cached round data and reports it to
 * the server. On open it fills in the score, hit counts, pass rate and player info. It picks a
 * success or failure title and sound, and lights stars by pass-rate thresholds. It then sends the
 * game record and asks for the top ten ranking of the same music; OnMusicRankList turns that reply
 * into ranking rows. Closing clears the cache's PlayingGame flag, which the song list checks
 * before starting another round.
 */
using UnityEngine;
using UnityEngine.UI;
using PridaVia;
using UnityEngine.Events;

public class UIPersonResultForm : UIFormBase, ILoadSprite
{
    [SerializeField] private Text Name;
    [SerializeField] private Text MusicName;
    [SerializeField] private Text Score;
    [SerializeField] private Text Passrate;
    [SerializeField] private Text TxtPassrate;
    [SerializeField] private Image Head;
    [SerializeField] private Text TxtMusic;
    [SerializeField] private Image[] ListStar;
    [SerializeField] private Sprite ImgStarLight;
    [SerializeField] private Sprite ImgStarDark;
    /// <summary>
    /// Pass-rate thresholds in ascending order, one per star by index; a star lights when the pass
    /// rate reaches its threshold. Example: a pass rate of 91 lights the first three stars (26, 56,
    /// 90) and leaves the 93 and 96 stars dark.
    /// </summary>
    private int[] PassRates = { 26, 56, 90, 93, 96 };
    [SerializeField] private Transform Container;

    // 本局最高连击数
    [SerializeField] private Text TxtMaxCombo;
    // Perfect
    [SerializeField] private Text TxtPerfect;
    // Good
    [SerializeField] private Text TxtGood;
    // 错误+miss
    [SerializeField] private Text TxtMiss;
    [SerializeField] private Text Title;

    [SerializeField] private Image Border;
    [SerializeField] private Sprite VipBorder;

    [SerializeField] private Image ImageInfo;
    [SerializeField] private Image ImageResult;
    [SerializeField] private Image ImageRanking;
    [SerializeField] private Sprite SpriteInfo;
    [SerializeField] private Sprite SpriteResult;
    [SerializeField] private Sprite SpriteRanking;

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        GameEntry.Audio.SetNull();
        // Only English swaps the three heading images; other languages keep the sprites set on the
        // prefab.
        if(GameEntry.Localization.CurrLanguage == Language.English)
        {
            ImageInfo.sprite = SpriteInfo;
            ImageResult.sprite = SpriteResult;
            ImageRanking.sprite = SpriteRanking;
        }
        Score.SetText(GameEntry.Data.Cache.CurrentPersonData.Score.ToString() + "/" + GameEntry.Data.Cache.CurrentPersonData.TotalScore.ToString());
        MusicName.SetText(GameEntry.Data.Cache.MusicName);
        Name.SetText(GameEntry.Data.User.AccountEntity.NickName);

        TxtMaxCombo.SetText("X" + GameEntry.Data.Cache.CurrentPersonData.MaxComboCount.ToString());
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPersonData.PerfectCount.ToString());
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPersonData.GoodCount.ToString());
        // Misses and errors are shown as two numbers joined by a plus, e.g. 3 misses and 1 error
        // give "3+1".
        TxtMiss.SetText($"{GameEntry.Data.Cache.CurrentPersonData.MissCount}+{GameEntry.Data.Cache.CurrentPersonData.ErrorCount}");

        this.LoadSprite(Head, GameEntry.Data.User.AccountEntity.ImgHead);
        // Only a Vip value of exactly 1 changes the frame; SetNativeSize then resizes it to the
        // VIP sprite's own dimensions.
        if(GameEntry.Data.User.AccountEntity.Vip == 1)
        {
            Border.GetComponent<Image>().sprite = VipBorder;
            Border.SetNativeSize();
        }

        TxtMusic.SetText(GameEntry.Localization.GetString("GameResult.Music"));

        int passrate = GameEntry.Data.Cache.CurrentPersonData.PassRate;
        Passrate.SetText(passrate.ToString() + "%");
        TxtPassrate.SetText(GameEntry.Localization.GetString("GameResult.PassRate"));
        // The integer pass rate is compared with 90, the same value as the third star threshold,
        // so a success always shows at least three lit stars.
        if (passrate >= 90f)
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Success"));
            GameEntry.Audio.PlayEFM("LastSuccess");
        }
        else
        {
            Title.transform.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Failed"));
            GameEntry.Audio.PlayEFM("Failed");
        }
        // Bounded by both arrays, so a prefab with more or fewer than five star images does not
        // index past either one.
        for (int i = 0; i < ListStar.Length && i < PassRates.Length; i++)
        {
            if (PassRates[i] <= passrate)
            {
                ListStar[i].sprite = ImgStarLight;
            }
            else
            {
                ListStar[i].sprite = ImgStarDark;
            }
        }

        float curBPM = GameEntry.Data.Cache.CurrNoteData.bpm;

        // The reply to the record upload is parsed but its result is not used, and the ranking
        // request right after does not wait for it.
        GameEntry.Http.SendProto(new AddGameRecordProto()
        {
            CourseType = 2,
            GameType = (int)GameEntry.Data.Cache.CurrentPersonData.PersonCourseType,
            Level = GameEntry.Data.Cache.CurrentPersonData.GameLevel,
            CourseId = GameEntry.Data.Cache.CourseId,
            MusicId = GameEntry.Data.Cache.MusicId,
            Fraction = GameEntry.Data.Cache.CurrentPersonData.Score,
            PassRate = GameEntry.Data.Cache.CurrentPersonData.PassRate,
            Time = (int)GameEntry.Data.Cache.CurrentPersonData.Time,
            Bpm = curBPM,
            Hit = GameEntry.Data.Cache.CurrentPersonData.Score
        }, (args) =>
        {
            RetValue.Pass(args, value =>
            {
                RetAddGameRecordProto.GetEntity(value, (proto) => { });
            });
        });
        // CourseType 2 and the game type match the record above, so the ranking covers the same
        // mode and music.
        GameEntry.Http.SendProto(new RankProto()
        {
            CourseType = 2,
            GameType = (int)GameEntry.Data.Cache.CurrentPersonData.PersonCourseType,
            MusicId = GameEntry.Data.Cache.MusicId,
            Limit = 10
        }, OnMusicRankList);
    }

    private void OnMusicRankList(HttpCallBackArgs args)
    {
        // Ignores a reply that arrives after the form was hidden, so rows are not built on an
        // inactive form.
        if (gameObject.activeSelf == false)
            return;

        RetValue.Pass(args, value =>
        {
            RetRankProto.GetEntity(value, proto =>
            {
                // Old rows are removed before the prefab loads, so an empty ranking leaves the
                // list blank and shows a tip instead.
                RemoveAllChild(Container);
                if (proto.Size > 0)
                {
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIResultRankingItem", (go) =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item UIResultRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                        }
                        else
                        {
                            for (int i = 0; i < proto.RankList.Count; i++)
                            {
                                GameObject itemGo = Instantiate(go);
                                itemGo.transform.SetParent(Container);
                                itemGo.transform.localScale = Vector3.one;
                                // The second argument flags the row that belongs to the logged-in
                                // account.
                                itemGo.GetComponent<UIResultRankingItem>().SetData(proto.RankList[i], proto.RankList[i].userId == GameEntry.Data.User.AccountId);
                            }
                        }
                    });
                }
                else
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameResult.RankingEmpty"));
                }
            });
        });
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            // Both buttons close the form; PlayingGame is cleared so that OnSongClick in the song
            // list accepts a new selection.
            case "top":
            case "BtnClose":
                GameEntry.Data.Cache.PlayingGame = false;
                GameEntry.Audio.StopAllAudio();
                GameEntry.UI.CloseUIForm(UIFormId.UIGameResult);
                break;

        }
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }
}
