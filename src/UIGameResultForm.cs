/*
 * Result screen shown after a round: it tears down the Alien game scene and form for Listen and
 * King modes, gathers the round's statistics, fills the labels, stars and head image, and plays a
 * success or failure sound. Statistics come from CurrentNormalModeData and are replaced by
 * AlienGameManager.Instance values in Listen and King modes. OnOpen then posts the round record
 * and asks for the song's ranking, which OnMusicRankList turns into list items under Container.
 * The close buttons end the game session and return either to the world map or to the note-song
 * list through an event.
 */
using PridaVia;
using LitJson;
using Minis;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIGameResultForm : UIFormBase, ILoadSprite
{
    /// <summary>
    /// Pass-rate thresholds for the stars in ascending order; star i lights when passrate reaches
    /// PassRates[i].
    /// </summary>
    private int[] PassRates = new int[] { 26, 56, 90, 93, 96 };

    [SerializeField]
    Text Name;
    [SerializeField]
    Text MusicName;
    [SerializeField]
    Text Score;
    [SerializeField]
    Text Passrate;
    [SerializeField]
    Text TxtPassrate;
    [SerializeField]
    Image Head;
    [SerializeField]
    Text TxtMusic;
    [SerializeField]
    Image[] ListStar;
    [SerializeField]
    Sprite ImgStarLight;
    [SerializeField]
    Sprite ImgStarDark;
    [SerializeField]
    Transform Container;
    [SerializeField]
    Text TxtMaxCombo;
    [SerializeField]
    Text TxtPerfect;
    [SerializeField]
    Text TxtGood;
    [SerializeField]
    Text TxtMiss;
    [SerializeField]
    Text Title;
    [SerializeField]
    Image Border;//边框
    [SerializeField]
    Sprite VipBorder;
    [SerializeField]
    Image ImageInfo;
    [SerializeField]
    Image ImageResult;
    [SerializeField]
    Image ImageRanking;
    [SerializeField]
    Sprite SpriteInfo;
    [SerializeField]
    Sprite SpriteResult;
    [SerializeField]
    Sprite SpriteRanking;
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        if (GameEntry.Data.Cache.Mode == MusicMode.ListenMode)
        {
            SceneManager.UnloadSceneAsync("Scene_Alien1");
            GameEntry.UI.CloseUIForm(UIFormId.UIAlienMain);
        }
        else if (GameEntry.Data.Cache.Mode == MusicMode.KingMode)
        {
            SceneManager.UnloadSceneAsync("Scene_Alien1");
            GameEntry.UI.CloseUIForm(UIFormId.UI_KingMode);
        }
        GameEntry.Audio.SetNull();
        // Only English swaps the header sprites; other languages keep the sprites already set on
        // these images.
        if (GameEntry.Localization.CurrLanguage == Language.English)
        {
            ImageInfo.sprite = SpriteInfo;
            ImageResult.sprite = SpriteResult;
            ImageRanking.sprite = SpriteRanking;
        }
        var score = GameEntry.Data.Cache.CurrentNormalModeData.Score;
        var totalScore = GameEntry.Data.Cache.CurrentNormalModeData.TotalScore;
        var maxCombo = GameEntry.Data.Cache.CurrentNormalModeData.MaxComboCount;
        var perfect = GameEntry.Data.Cache.CurrentNormalModeData.PerfectCount;
        var good = GameEntry.Data.Cache.CurrentNormalModeData.GoodCount;
        var miss = GameEntry.Data.Cache.CurrentNormalModeData.MissCount;
        var error = GameEntry.Data.Cache.CurrentNormalModeData.ErrorCount;
        var passrate = GameEntry.Data.Cache.CurrentNormalModeData.PassRate;
        var hitCount = GameEntry.Data.Cache.CurrentNormalModeData.HitedCount;
        var time = (int)GameEntry.Data.Cache.CurrentNormalModeData.Time;
        // Listen and King modes take every figure from AlienGameManager, overwriting the values
        // read above.
        if (GameEntry.Data.Cache.Mode == MusicMode.ListenMode || GameEntry.Data.Cache.Mode == MusicMode.KingMode)
        {
            score = AlienGameManager.Instance.Score;
            totalScore = AlienGameManager.Instance.TotalScore;
            maxCombo = AlienGameManager.Instance.MaxComboCount;
            perfect = AlienGameManager.Instance.PerfectCount;
            good = AlienGameManager.Instance.GoodCount;
            miss = AlienGameManager.Instance.MissCount;
            error = AlienGameManager.Instance.ErrorCount;
            passrate = AlienGameManager.Instance.PassRate;
            hitCount = AlienGameManager.Instance.HitedCount;
            time = (int)AlienGameManager.Instance.Time;
        }
        TxtMusic.SetText(GameEntry.Localization.GetString("GameResult.Music"));
        TxtPassrate.SetText(GameEntry.Localization.GetString("GameResult.PassRate"));
        Score.SetText(score + "/" + totalScore);
        MusicName.SetText(GameEntry.Data.Cache.MusicName);
        Name.SetText(GameEntry.Data.User.AccountEntity.NickName);
        TxtMaxCombo.SetText("X" + maxCombo);
        TxtPerfect.SetText(perfect.ToString());
        TxtGood.SetText(good.ToString());
        // Misses and errors are shown together, e.g. 3 misses and 1 error read "3+1".
        TxtMiss.SetText(string.Format("{0}+{1}", miss, error));
        //load head
        this.LoadSprite(Head, GameEntry.Data.User.AccountEntity.ImgHead);
        // A Vip value of 1 swaps in the VIP border and resizes the image to that sprite.
        if (GameEntry.Data.User.AccountEntity.Vip == 1)
        {
            Border.GetComponent<Image>().sprite = VipBorder;
            Border.SetNativeSize();
        }
        //set star
        Passrate.SetText(passrate + "%");
        // 90 percent is the success line, the same value as the third star threshold.
        if (passrate >= 90)
        {
            Title.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Success"));
            GameEntry.Audio.PlayEFM("LastSuccess");
            //唱歌播报
            if (GameEntry.Data.Cache.Mode != MusicMode.SpectrumMode && GameEntry.Data.Cache.VoiceOn)
            {
                 // The voice line plays only outside Spectrum mode and when voice is turned on.
                 GameEntry.Audio.PlayEFM("Voice_End");
            }
        }
        else
        {
            Title.GetComponent<Text>().SetText(GameEntry.Localization.GetString("GameResult.Failed"));
            GameEntry.Audio.PlayEFM("Failed");
            if (GameEntry.Data.Cache.Mode != MusicMode.SpectrumMode && GameEntry.Data.Cache.VoiceOn)
            {
                GameEntry.Audio.PlayEFM("Voice_Failed");
            }
        }
        // The loop runs over the shorter of the two arrays; e.g. passrate 92 lights stars 0–2 (26,
        // 56, 90) and darkens stars 3 and 4 (93, 96).
        for (var i = 0; i < ListStar.Length && i < PassRates.Length; i++)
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
        // Uploads the round record; Bpm is read from the CurrNoteData set during loading.
        GameEntry.Http.SendProto(new MusicRecordingProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            MusicId = GameEntry.Data.Cache.MusicId,
            CourseId = GameEntry.Data.Cache.CourseId,
            Fraction = score,
            PassRate = passrate,
            Type = (int)GameEntry.Data.Cache.CurrGameType,
            CourseLevelId = GameEntry.Data.Cache.CourseLevelId,
            Bpm = GameEntry.Data.Cache.CurrNoteData.bpm,
            Hits = hitCount,
            Time = time
        }, args =>
        {
            RetValue.Pass(args, value =>
            {
                RetMusicRecordingProto.GetEntity(value, proto =>
                {

                });
            });
        });
        GameEntry.Data.Cache.IsReturn = true;
        //获取排名
        GameEntry.Http.SendProto(new MusicRankProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            MusicId = GameEntry.Data.Cache.MusicId
        }, OnMusicRankList);
    }

    /// <summary>
    /// Reply to the rank request; if the form has been deactivated by the time it arrives, the
    /// reply is dropped.
    /// </summary>
    private void OnMusicRankList(HttpCallBackArgs args)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        RetValue.Pass(args, value =>
        {
            RetMusicRankProto.GetEntity(value, proto =>
            {
                // Clears old rows first so repeated replies do not stack entries.
                RemoveAllChild(Container);
                // Size decides whether rows are built, but the number of rows follows
                // RankList.Count.
                if (proto.Size > 0)
                {
                    // The row prefab loads asynchronously; once it is loaded, one instance per
                    // RankList entry is parented to Container at unit scale, and the row whose uid
                    // matches the current account is flagged.
                    GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIResultRankingItem", go =>
                    {
                        if (go == null)
                        {
                            GameEntry.LogError("item UIResultRankingItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }
                        for (int i = 0; i < proto.RankList.Count; i++)
                        {
                            var itemRank = Object.Instantiate(go);
                            itemRank.transform.SetParent(Container);
                            itemRank.transform.localScale = Vector3.one;
                            itemRank.GetComponent<UIResultRankingItem>().Init(proto.RankList[i], proto.RankList[i].uid == GameEntry.Data.User.AccountId);
                        }
                    });
                }
                else
                {
                    // An empty ranking shows a tip instead of rows.
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("GameResult.RankingEmpty"));
                }
            });
        });
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        var name = go.name;
        // Both close buttons end the session: the playing flag is cleared, audio is stopped and
        // the form is closed before choosing where to go.
        if (name == "top" || name == "BtnClose")
        {
            GameEntry.Data.Cache.PlayingGame = false;
            GameEntry.Audio.StopAllAudio();
            GameEntry.UI.CloseUIForm(UIFormId.UIGameResult);
            // Listen and King modes return to the world map procedure; other modes stay and raise
            // OnRefreshMyNoteSong for listeners.
            if (GameEntry.Data.Cache.Mode == MusicMode.ListenMode || GameEntry.Data.Cache.Mode == MusicMode.KingMode)
            {
                GameEntry.Procedure.ChangeState(ProcedureState.WorldMap);
            }
            else
            {
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.OnRefreshMyNoteSong);
            }
        }
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }
}
