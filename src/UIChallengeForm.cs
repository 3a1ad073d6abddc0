/*
 * Lists the challenge records the server returns for one game type at a time. It starts a PK match
 * either from a clicked record or from a QR code image picked from disk. OnOpen labels the form,
 * marks the Speed tab and fetches its list; the tab buttons refetch through
 * UpdateChallengeResultList, which rebuilds the rows and wires each row to OnChallengeClick. Both
 * start paths ask the server for details with ChallengeInfoProto, by Id or by the decoded Url, and
 * confirm with the player. They then fill the shared GameEntry.Data.Cache fields and open
 * UIGameLoading. The QR path runs onSelectQrCode, then the loadQrCode coroutine, then processUrl,
 * and these share the url and processing fields.
 */
using PridaVia;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;

public class UIChallengeForm : UIFormBase, ILoadSprite
{
    /// <summary>
    /// 发起者
    /// </summary>
    [SerializeField]
    private Text TxtTitle1;

    /// <summary>
    /// 应战者
    /// </summary>
    [SerializeField]
    private Text TxtTitle2;

    /// <summary>
    /// 结果
    /// </summary>
    [SerializeField]
    private Text TxtTitle3;

    /// <summary>
    /// 比分
    /// </summary>
    [SerializeField]
    private Text TxtTitle4;
    
    [SerializeField]
    private Text TxtChallengeTitle;

    [SerializeField]
    private Transform ChallengeView;

    /// <summary>
    /// 挑战类型Tab
    /// </summary>
    [SerializeField]
    private Transform challengeTabView;

    [SerializeField]
    private Button BtnChallenge;
    
    [SerializeField]
    private Button BtnSpeed;
    
    [SerializeField]
    private Button BtnRhythm;
    
    [SerializeField]
    private Sprite ImgSelect;

    [SerializeField]
    private Sprite ImgMask;

    /// <summary>
    /// 挑战列表
    /// </summary>
    public List<RetChallengeProto.ChallengeItem> ChallengeList;
    
    /// <summary>
    /// One ZXing reader is created per form instance and reused for every picked image.
    /// </summary>
    private IBarcodeReader barcodeReader = new BarcodeReader();
    /// <summary>
    /// Set true when a decoded URL is sent, and set back to false on a load, decode or request
    /// failure and on confirm.
    /// </summary>
    private bool processing;
    /// <summary>
    /// Text of the last decoded QR code; processUrl reads it and clears it when the reply cannot
    /// start a match.
    /// </summary>
    private string url;

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        TxtChallengeTitle.SetText(GameEntry.Localization.GetString("Main.Challenge"));
        TxtTitle1.SetText(GameEntry.Localization.GetString("Challenge.Initiator"));
        TxtTitle2.SetText(GameEntry.Localization.GetString("Challenge.Challenger"));
        TxtTitle3.SetText(GameEntry.Localization.GetString("Challenge.Result"));
        TxtTitle4.SetText(GameEntry.Localization.GetString("Challenge.Fraction"));
        BtnChallenge.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Challenge.ToChallenge");
        BtnSpeed.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("PKCourse.SpeedTitle");
        BtnRhythm.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("PKCourse.RhythmTitle");
        // Speed is the default tab: the cached level id, the tab sprites and the first fetched
        // list all start on Speed, matching the Speed branch of OnBtnClick.
        GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Speed;
        BtnSpeed.GetComponentInChildren<Image>().sprite = ImgSelect;
        BtnRhythm.GetComponentInChildren<Image>().sprite = ImgMask;
        UpdateChallengeResultList(CourseType.Speed);
    }

    /// <summary>
    /// Requests the challenge list for gameType and rebuilds ChallengeView from the reply. Every
    /// reply first clears the old rows, so an empty reply leaves the view blank and shows a tip.
    /// </summary>
    void UpdateChallengeResultList(int gameType)
    {
        GameEntry.Http.SendProto(new ChallengeProto
        {
            GameType = gameType
        }, args =>
        {
            args.Pass(value =>
            {
                RetChallengeProto.GetEntity(value, proto =>
                {
                    RemoveAllChild(ChallengeView);
                    // Size chooses the branch, while the number of rows built comes from
                    // ChallengeList.Count.
                    if (proto.Size > 0)
                    {
                        // The row prefab loads asynchronously. If a second tab click answers
                        // before this load completes, the view is cleared again here so that the
                        // rows of only one reply stay.
                        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIChallengeResultItem", go =>
                        {
                            // A missing prefab only logs an error; the view stays as cleared
                            // above.
                            if (go == null)
                            {
                                GameEntry.LogError($"item UIChallengeResultItem {GameEntry.Localization.GetString("GameList.NotExist")}");
                                return;
                            }
                            RemoveAllChild(ChallengeView);

                            for (var i = 0; i < proto.ChallengeList.Count; i++)
                            {
                                GameObject childGO = UnityEngine.Object.Instantiate(go);
                                childGO.transform.SetParent(ChallengeView);
                                // SetParent keeps world position by default, which can change the
                                // local scale under a scaled parent, so the scale is reset to one.
                                childGO.transform.localScale = Vector3.one;
                                // Each row gets its item and OnChallengeClick, so a click on a row
                                // calls back into this form with that item.
                                childGO.GetComponent<UIChallengeResultItem>().Init(proto.ChallengeList[i], OnChallengeClick);
                            }
                        });
                    }
                    else
                    {
                        ChallengeList.Clear();
                        RemoveAllChild(ChallengeView);
                        GameEntry.UI.OpenTipForm($"{GameEntry.Localization.GetString("GameList.DataUnvalid")}", 1f);
                    }
                });
            }, null);
        });
    }

    /// <summary>
    /// Starts a match from a clicked row after two filters: results must be "0" or "3", and the
    /// current user must not already have a nonzero score in that challenge.
    /// </summary>
    private void OnChallengeClick(RetChallengeProto.ChallengeItem item)
    {
        if (item.results != "0" && item.results != "3")
        {
            return;
        }

        // The initiator's score is checked when the nickname matches, the other score otherwise.
        // E.g. nickname equals initiator and initiatorFraction is 120: return; nickname differs
        // and fraction is null: passes, since HasValue is false.
        if ((item.initiator.CompareTo(GameEntry.Data.User.AccountEntity.NickName) == 0 && item.initiatorFraction != 0)
            || (item.initiator.CompareTo(GameEntry.Data.User.AccountEntity.NickName) != 0 && item.fraction.HasValue && item.fraction != 0))
        {
            return;
        }
        GameEntry.Http.SendProto(new ChallengeInfoProto
        {
            Id = item.id
        }, args =>
        {
            args.Pass(value =>
            {
                RetChallengeInfoProto.GetEntity(value, proto =>
                {
                    // A reply with CourseId 0 or less does nothing here and shows no tip, unlike
                    // processUrl.
                    if (proto.CourseId > 0)
                    {
                        // Only Speed and Rhythm map to a PK course type below; any other type
                        // stops with a tip.
                        if (proto.GameType != CourseType.Speed && proto.GameType != CourseType.Rhythm)
                        {
                            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Challenge.GameTypeNotSupported"), 1f);
                            return;
                        }

                        GameEntry.UI.OpenDialogForm(DialogFormType.Confirm,
                            GameEntry.Localization.GetString("Challenge.StartChallengeInfo"),
                            GameEntry.Localization.GetString("Dialog.Title"),
                            () =>
                            {
                                // Reset runs before any field is written, so the values set below
                                // are the ones the match sees.
                                GameEntry.Data.Cache.CurrentPkData.Reset();
                                if (proto.GameType == CourseType.Speed)
                                {
                                    GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkSpeed;
                                }
                                else
                                {
                                    GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkRhythm;
                                }

                                GameEntry.Data.Cache.CurrCourseType = Course.CourseTypePk;
                                GameEntry.Data.Cache.MusicId = proto.MusicId;
                                GameEntry.Data.Cache.ChallengeId = proto.Id;
                                GameEntry.Data.Cache.CurrentPkData.GameLevel = proto.Level;
                                // Only Speed sets TotalScore, taken from TimeUnit; for Rhythm it
                                // keeps whatever Reset left.
                                if (proto.GameType == CourseType.Speed)
                                {
                                    GameEntry.Data.Cache.CurrentPkData.TotalScore = proto.TimeUnit;
                                }

                                GameEntry.Data.Cache.MusicName = proto.MusicName;
                                GameEntry.Data.Cache.PlayingGame = true;
                                GameEntry.Data.Cache.CourseId = proto.CourseId;
                                GameEntry.Data.Cache.MidiFileUrl = proto.MidiFileUrl;
                                GameEntry.Data.Cache.MusicFileUrl = proto.MusicFileUrl;
                                // UIGameLoading receives the MIDI and music URLs through a pooled
                                // BaseParams, taken only after both cache fields are set.
                                GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading,
                                    GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(GameEntry.Data.Cache.MidiFileUrl, GameEntry.Data.Cache.MusicFileUrl));
                            },
                            () =>
                            {
                            });
                    }
                });
            }, null);
        });
    }

    /// <summary>
    /// Dispatches by the clicked GameObject's name. Speed and Rhythm refetch the list and swap the
    /// tab sprites; BtnChallenge opens a file picker whose result goes to onSelectQrCode.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "Speed":
            {
                OnChallengeTabClick(CourseType.Speed);
                GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Speed;
                BtnSpeed.GetComponentInChildren<Image>().sprite = ImgSelect;
                BtnRhythm.GetComponentInChildren<Image>().sprite = ImgMask;
                break;
            }
            case "Rhythm":
            {
                OnChallengeTabClick(CourseType.Rhythm);
                GameEntry.Data.Cache.CourseLevelId = (int)PkCourse.Rhythm;
                BtnSpeed.GetComponentInChildren<Image>().sprite = ImgMask;
                BtnRhythm.GetComponentInChildren<Image>().sprite = ImgSelect;
                break;
            }
            case "BtnChallenge":
            {
                OpenFileWindow.SelectFile(onSelectQrCode);
                break;
            }
        }
    }

    private void onSelectQrCode(string path)
    {
        // A null or empty path shows a tip and stops before any file is read.
        if (string.IsNullOrEmpty(path))
        {
            GameEntry.UI.OpenTipForm("请选择文件!", 1f);
            return;
        }

        // Reading the file is asynchronous, so it runs as a coroutine on this form.
        StartCoroutine(loadQrCode(path));
    }
    
    IEnumerator loadQrCode(string path)
    {
        // using var disposes the request when the coroutine exits, whether by yield break or by
        // reaching the end.
        using var request =
            UnityWebRequestTexture.GetTexture($"file://{path}");
        yield return request.SendWebRequest();

        if (!request.isNetworkError && !request.isHttpError)
        {
            var tex = DownloadHandlerTexture.GetContent(request);
            if (tex == null)
            {
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Challenge.LoadImageFail"), 1f);
                processing = false;
                yield break;
            }

            // Decode reads the Color32 array with the texture's width and height; null means no
            // code was found.
            var result = barcodeReader.Decode(tex.GetPixels32(), tex.width, tex.height);
            // The texture is only needed for decoding, so it is destroyed before the result is
            // checked, which frees it in both branches.
            Destroy(tex);
            if (result != null)
            {
                url = result.Text;
                processUrl();
            }
            else
            {
                processing = false;
            }
        }
        else
        {
            processing = false;
        }
    }

    /// <summary>
    /// Sends url as ChallengeInfoProto.Url. A valid reply runs the same confirm-and-start steps as
    /// OnChallengeClick and also closes UI_ChallengeQRCode.
    /// </summary>
    private void processUrl()
    {
        // Nothing is sent when there is no decoded text.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        
        processing = true;
        GameEntry.Http.SendProto(new ChallengeInfoProto
        {
            Url = url
        }, args =>
        {
            args.Pass(value =>
            {
                RetChallengeInfoProto.GetEntity(value, proto =>
                {
                    if (proto.CourseId > 0)
                    {
                        if (proto.GameType != CourseType.Speed && proto.GameType != CourseType.Rhythm)
                        {
                            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Challenge.GameTypeNotSupported"), 1f);
                            // url is cleared here and on invalid info below, so the rejected code
                            // is not kept.
                            url = "";
                            return;
                        }

                        GameEntry.UI.OpenDialogForm(DialogFormType.Confirm,
                            GameEntry.Localization.GetString("Challenge.StartChallengeInfo"),
                            GameEntry.Localization.GetString("Dialog.Title"),
                            () =>
                            {
                                GameEntry.Data.Cache.CurrentPkData.Reset();
                                if (proto.GameType == CourseType.Speed)
                                {
                                    GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkSpeed;
                                }
                                else
                                {
                                    GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkRhythm;
                                }

                                GameEntry.Data.Cache.CurrCourseType = Course.CourseTypePk;
                                GameEntry.Data.Cache.MusicId = proto.MusicId;
                                GameEntry.Data.Cache.ChallengeId = proto.Id;
                                GameEntry.Data.Cache.CurrentPkData.GameLevel = proto.Level;
                                if (proto.GameType == CourseType.Speed)
                                {
                                    GameEntry.Data.Cache.CurrentPkData.TotalScore = proto.TimeUnit;
                                }

                                GameEntry.Data.Cache.MusicName = proto.MusicName;
                                GameEntry.Data.Cache.PlayingGame = true;
                                GameEntry.Data.Cache.CourseId = proto.CourseId;
                                GameEntry.Data.Cache.MidiFileUrl = proto.MidiFileUrl;
                                GameEntry.Data.Cache.MusicFileUrl = proto.MusicFileUrl;
                                // The QR form is closed before UIGameLoading opens, so the picker does
                                // not stay open behind the match.
                                processing = false;
                                GameEntry.UI.CloseUIForm(UIFormId.UI_ChallengeQRCode);
                                GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading,
                                    GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(GameEntry.Data.Cache.MidiFileUrl, GameEntry.Data.Cache.MusicFileUrl));
                            },
                            () =>
                            {
                            });
                    }
                    else
                    {
                        GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Challenge.QRCodeInfoError"), 1f);
                        url = "";
                    }
                });
            }, () =>
            {
                // Unlike the other requests, this Pass call is given a second callback, and that
                // callback sets processing back to false.
                processing = false;
            });
        });
    }

    /// <summary>
    /// Tab clicks reach UpdateChallengeResultList through this wrapper.
    /// </summary>
    private void OnChallengeTabClick(int gameType)
    {
        UpdateChallengeResultList(gameType);
    }
}
