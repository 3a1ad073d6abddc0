/*
 * Drives the main menu screen. It fills localized labels and account details, positions the side
 * panels, and opens other forms based on the name of the pressed object. OnInit registers two
 * event handlers, which OnBeforeDestroy removes. OnInit then calls the account handler directly so
 * the header is filled before any event arrives. OnOpen refreshes the device badges and sends HTTP
 * requests whose callbacks store the MIDI delay in the cache, offer an update unless one was
 * already answered today, and load the user's spirit items. Which spirit is shown depends on both
 * the package list and the account's chosen pet image, so it is recomputed whenever either of them
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIMainForm : UIFormBase, ILoadSprite
{
    [SerializeField] private SuperTextMesh TxtNick;
    [SerializeField] private Text TxtCourse;
    [SerializeField] private Text TxtCourseDescribe;
    [SerializeField] private Text TxtPKCourse;
    [SerializeField] private Text TxtPersonCourse;
    [SerializeField] private Text TxtMatch;
    [SerializeField] private SuperTextMesh TxtMidiDevice;
    [SerializeField] private SuperTextMesh TxtHome;
    [SerializeField] private SuperTextMesh TxtDelay;
    [SerializeField] private SuperTextMesh TxtRanking;
    [SerializeField] private SuperTextMesh TxtVideo;
    [SerializeField] private SuperTextMesh TxtRecord;
    [SerializeField] private SuperTextMesh TxtChallenge;
    [SerializeField] private SuperTextMesh TxtHelp;
    [SerializeField] private SuperTextMesh TxtId;
    [SerializeField] private Image ImgHead;
    [SerializeField] private Image ImgBg;
    [SerializeField] private Image ImgCorner;
    [SerializeField] private Image ImgBleCorner;
    [SerializeField] private SuperTextMesh TxtNumber;
    [SerializeField] private SuperTextMesh TxtBleNumber;
    [SerializeField] private Image BtnQuit;
    [SerializeField] private GameObject Border;
    [SerializeField] private GameObject VipBorder;

    /// <summary>
    /// Stays null until a package response with at least one item arrives. It then holds only the
    /// Spirit items, in response order.
    /// </summary>
    private List<RetUserPackageProto.GoodsItem> lstPet = null;
    /// <summary>
    /// Indexed in step with lstPet: the pet at lstPet[i] is shown by GameObjPets[i].
    /// </summary>
    [SerializeField] private GameObject[] GameObjPets;

    [SerializeField] private RectTransform Bottom;
    [SerializeField] private RectTransform Left;
    [SerializeField] private RectTransform Right;
    [SerializeField] private GameObject PkCourse;
    [SerializeField] private GameObject Match;
    [SerializeField] private GameObject Challenge;
    [SerializeField] private GameObject Help;

    [SerializeField] private GameObject BtnBlueTooth;

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        // Undoes the two registrations made in OnInit; each add there needs its matching remove
        // here.
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.UserSettingSuccess, OnUserSettingSuccess);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.MidiCountChange, OnMidiCountChange);

        TxtNick = null;
        TxtId = null;
        ImgHead = null;
        ImgBg = null;
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        // Registered once per form instance in OnInit rather than on each open, and paired with
        // the removals in OnBeforeDestroy.
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.UserSettingSuccess, OnUserSettingSuccess);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.MidiCountChange, OnMidiCountChange);

        TxtCourse.SetText(GameEntry.Localization.GetString("Main.Course"));
        TxtCourseDescribe.SetText(GameEntry.Localization.GetString("Main.CourseDescribe"));
        TxtPKCourse.SetText(GameEntry.Localization.GetString("Main.PKCourse"));
        TxtPersonCourse.SetText(GameEntry.Localization.GetString("Main.PersonCourse"));
        TxtMatch.SetText(GameEntry.Localization.GetString("Main.Match"));

        TxtMidiDevice.Text = GameEntry.Localization.GetString("Main.MidiDevice");
        TxtHome.Text = GameEntry.Localization.GetString("Main.Home");
        TxtDelay.Text = GameEntry.Localization.GetString("Main.Delay");
        TxtRanking.Text = GameEntry.Localization.GetString("Main.Ranking");
        TxtVideo.Text = GameEntry.Localization.GetString("Main.Vedio");
        TxtRecord.Text = GameEntry.Localization.GetString("Main.Record");
        TxtChallenge.Text = GameEntry.Localization.GetString("Main.Challenge");
        TxtHelp.Text = GameEntry.Localization.GetString("Main.Help");
        TxtId.Text = "ID:" + GameEntry.Data.User.AccountEntity.OpenId;

        // Called directly with null so the nickname, images, border and spirit are filled now; the
        // handler does not use its argument. lstPet is still null at this point, so the spirit
        // step does nothing until OnUserPackage runs.
        OnUserSettingSuccess(null);

        // Only applies when CurrentScreen returns 2 or more. Bottom is centred horizontally, and
        // Left and Right are offset by half their widths less 150. For a width of 400, Left goes
        // to x = -350 and Right to x = 50; all y values are kept.
        if (GameEntry.UI.CurrentScreen() >= 2f)
        {
            var p = Bottom.anchoredPosition;
            Bottom.anchoredPosition = new Vector2(0, p.y);
            p = Left.anchoredPosition;
            Left.anchoredPosition = new Vector2(-Left.sizeDelta.x / 2 - 150, p.y);
            p = Right.anchoredPosition;
            Right.anchoredPosition = new Vector2(Right.sizeDelta.x / 2 - 150, p.y);
        }

        // ChallengeType 1 shows Match and Challenge instead of the PK course entry; any other
        // value shows the PK course entry and hides both.
        if (GameEntry.Data.User.AccountEntity.ChallengeType == 1)
        {
            PkCourse.SetActive(false);
            Match.SetActive(true);
            Challenge.SetActive(true);
        }
        else
        {
            PkCourse.SetActive(true);
            Match.SetActive(false);
            Challenge.SetActive(false);
            // Help takes the anchored position of the now hidden Challenge entry, so no gap is
            // left in that slot; Challenge's RectTransform can still be read while it is inactive.
            Help.GetComponent<RectTransform>().anchoredPosition = Challenge.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    /// <summary>
    /// Runs on each UserSettingSuccess event and once from OnInit. It reads everything from the
    /// account entity, so it picks up any change made before the event was dispatched.
    /// </summary>
    void OnUserSettingSuccess(object userData)
    {
        TxtNick.Text = GameEntry.Data.User.AccountEntity.NickName;
        this.LoadSprite(ImgHead, GameEntry.Data.User.AccountEntity.ImgHead);
        this.LoadSprite(ImgBg, GameEntry.Data.User.AccountEntity.ImgBg);

        // Only a Vip value of exactly 1 shows the VIP border; every other value shows the plain
        // one.
        if (GameEntry.Data.User.AccountEntity.Vip == 1)
        {
            Border.SetActive(false);
            VipBorder.SetActive(true);
        }
        else
        {
            Border.SetActive(true);
            VipBorder.SetActive(false);
        }

        UpdateSpirit();
    }

    /// <summary>
    /// Shows the spirit matching the account's ImgPet and hides the rest. It does nothing while
    /// lstPet is null or empty, so the objects keep their previous state.
    /// </summary>
    void UpdateSpirit()
    {
        if(lstPet != null && lstPet.Count > 0)
        {
            // Defaults to the first pet when no goodsImg matches. For three pets where the second
            // matches, selectPet is 1 and only GameObjPets[1] is active. If selectPet is not below
            // GameObjPets.Length, every object is hidden.
            int selectPet = 0;
            for (int i = 0; i < lstPet.Count; i++)
            {
                if (GameEntry.Data.User.AccountEntity.ImgPet == lstPet[i].goodsImg)
                {
                    selectPet = i;
                    break;
                }
            }

            for (int i=0;i< GameObjPets.Length; i++)
            {
                if(i == selectPet)
                {
                    GameObjPets[i].SetActive(true);
                }
                else
                {
                    GameObjPets[i].SetActive(false);
                }
            }
        }
    } 

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        // Refreshes both device badges each time the form opens, not only when MidiCountChange
        // fires.
        OnMidiCountChange(null);
        
        // Playback speed is reset to 1 whenever this form opens. The cached value and the audio
        // system are set together so they agree.
        GameEntry.Data.Cache.Pitch = 1f;
        GameEntry.Audio.SetPitch(GameEntry.Data.Cache.Pitch);

        // The delay is written to the cache only if the request passes and the entity parses;
        // otherwise the previously cached delay stays.
        GameEntry.Http.SendProto(new MidiSettingGetProto() { UserId = GameEntry.Data.User.AccountId }, (args) =>
        {
            RetValue.Pass(args, (value) =>
            {
                RetMidiSettingGetProto.GetEntity(value, (proto) =>
                {
                    GameEntry.Data.Cache.MidiDelay = proto.DelayValue;
                });
            });
        });

        // Quick logins skip the update check entirely.
        if (GameEntry.Data.Cache.IsQuickLogin == false)
        {
            GameEntry.Http.SendProto(new GetVersionProto(), OnGetVersionProto);
        }

        BtnQuit.gameObject.SetActive(true);
        BtnBlueTooth.SetActive(false);

        // Its callback fills lstPet and reruns UpdateSpirit, which is the first point at which a
        // spirit can appear.
        GameEntry.Http.SendProto(new UserPackageProto(), OnUserPackage);
    }

    private void OnGetVersionProto(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetGetVersionProto.GetEntity(value, (proto) =>
            {
                string version = proto.item.pcVersion;
                string url = proto.item.pcUrl;

                // The stored value is a date in yyyy-MM-dd form, written by either dialog button
                // below. Only an exact match with today's date suppresses the prompt, so the
                // prompt returns on a later day.
                string time = PlayerPrefs.GetString(CommonConst.CancelUpdateTime);
                if(!string.IsNullOrEmpty(time))
                {
                    if(DateTime.Now.ToString("yyyy-MM-dd").CompareTo(time) == 0)
                    {
                        return;
                    }
                }

                // No prompt is shown when the version or URL is empty. new Version throws if this
                // string or the cached GameVersion is not a valid version string such as 1.2.3.
                if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(url))
                {
                    // Compared part by part as numbers, so "1.10" is newer than "1.9".
                    if (new Version(version).CompareTo(new Version(GameEntry.Data.Cache.GameVersion)) > 0)
                    {
                        GameEntry.UI.OpenDialogForm(DialogFormType.Confirm,
                            GameEntry.Localization.GetString("Dialog.Upgrade"),
                            GameEntry.Localization.GetString("Dialog.Title"),
                            () =>
                            {
                                // Both choices record today's date, so accepting or declining
                                // silences the prompt until the date changes.
                                PlayerPrefs.SetString(CommonConst.CancelUpdateTime, DateTime.Now.ToString("yyyy-MM-dd"));
                                Application.OpenURL(url);
                            },
                            () =>
                            {
                                PlayerPrefs.SetString(CommonConst.CancelUpdateTime, DateTime.Now.ToString("yyyy-MM-dd"));
                            });
                    }
                }
            });
        });
    }

    private void OnUserPackage(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetUserPackageProto.GetEntity(value, (proto) =>
            {
                if(proto.goodsCount > 0)
                {
                    // Keeps only Spirit items. When goodsCount is 0 this branch is skipped and
                    // lstPet keeps its earlier value.
                    lstPet = proto.goodsList.Where(p => p.goodsType == ShopType.Spirit).ToList();
                    UpdateSpirit();
                }
            });
        });
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Matches on the GameObject name, so a button whose name differs from these strings opens
        // nothing and raises no error.
        switch (go.name)
        {
            case "BtnUser":
                GameEntry.UI.OpenUIForm(UIFormId.UIUserInfo);
                break;
            case "BtnBluetooth":
                GameEntry.UI.OpenUIForm(UIFormId.UIBluetooth);
                break;
            case "BtnHomeSetting":
                GameEntry.UI.OpenUIForm(UIFormId.UIHomeSetting);
                break;
            case "BtnRecord":
                GameEntry.UI.OpenUIForm(UIFormId.UIRecord);
                break;
            case "BtnVideo":
                GameEntry.UI.OpenUIForm(UIFormId.UIVideo);
                break;
            case "BtnMetronome":
                // The metronome form receives a pooled BaseParams that is reset and then set to
                // carry the integer 1.
                GameEntry.UI.OpenUIForm(UIFormId.UIMetronomeSetting, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1));
                break;
            case "BtnCourse":
                GameEntry.UI.OpenUIForm(UIFormId.UICourseSelect);
                break;
            case "BtnWork":
                GameEntry.UI.OpenUIForm(UIFormId.UIWork);
                break;
            case "BtnStore":
                GameEntry.UI.OpenUIForm(UIFormId.UIStore);
                break;
            case "BtnRanking":
                GameEntry.UI.OpenUIForm(UIFormId.UIRanking);
                break;
            case "BtnDelaySetting":
                GameEntry.UI.OpenUIForm(UIFormId.UISignalConditioning);
                break;
            case "BtnPKCourse":
            // Both entries open the same selection form; ChallengeType decides which of the two is
            // visible.
            case "BtnMatch":
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkCourseSelect);
                break;
            case "BtnPersonCourse":
                GameEntry.UI.OpenUIForm(UIFormId.UI_PersonCourseSelect);
                break;
            case "BtnChallenge":
                GameEntry.UI.OpenUIForm(UIFormId.UI_Challenge);
                break;
            case "BtnHelp":
                GameEntry.UI.OpenUIForm(UIFormId.UI_HelpCenter);
                break;
            case "BtnHitNail":
                GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailCourseSelect);
                break;
            case "BtnQuit":
                // The app quits only on confirm; no cancel action is passed.
                GameEntry.UI.OpenDialogForm(DialogFormType.Confirm,
                GameEntry.Localization.GetString("Dialog.Quit"),
                GameEntry.Localization.GetString("Dialog.Title"),
                () =>
                {
                    Application.Quit();
                });
                break;
        }
    }

    void OnMidiCountChange(object userData)
    {
        // The count read from UsbComponent drives the badge: 0 hides it, and any other value is
        // shown as text.
        int count = GameEntry.UsbComponent.count;
        Debug.Log("OnMidiCountChange count " + count.ToString());
        if (count == 0)
        {
            ImgCorner.gameObject.SetActive(false);
        }
        else
        {
            TxtNumber.Text = count.ToString();
            ImgCorner.gameObject.SetActive(true);

            // A non-VIP account with at least one device attached requests an upgrade to Vip 1. On
            // success the local flag is set and UserSettingSuccess is dispatched, which reruns
            // OnUserSettingSuccess and switches to the VIP border. Vip values other than 0 send no
            // request.
            if (GameEntry.Data.User.AccountEntity.Vip == 0)
            {
                GameEntry.Http.SendProto(new UserUpgradeVipProto() { Vip = 1 }, (args) =>
                {
                    RetValue.Pass(args, (value) =>
                    {
                        RetUserUpgradeVipProto.GetEntity(value, (proto) =>
                        {
                            if (proto.IsSuccess == 1)
                            {
                                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Dialog.UnlockVIP"), 1);
                                GameEntry.Data.User.AccountEntity.Vip = 1;
                                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.UserSettingSuccess);
                            }
                        });
                    });
                });
            }
        }

        // The Bluetooth badge does not depend on the USB count: it shows a fixed 1 while
        // connected.
        if (GameEntry.Bluetooth.IsConnected)
        {
            TxtBleNumber.Text = "1";
            ImgBleCorner.gameObject.SetActive(true);
        }
        else
        {
            ImgBleCorner.gameObject.SetActive(false);
        }
    }
}
