/*
 * Drives the log-on screen: on open it localizes labels, then tries an automatic log-on from
 * identifiers saved in PlayerPrefs, or else shows the terms panel the first time. Button clicks
 * are routed by GameObject name, and the register, phone and Apple log-on paths require the
 * agreement toggle to be on. Any log-on response goes through OnAccountLogOn, which saves the
 * returned identifier, fills the user account data and moves to the main form and world map. A
 * language dropdown asks for confirmation, stores the choice and quits the app.
 */
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UILogOnForm : UIFormBase, ILoadSprite
{
    [SerializeField] private Toggle TgAgree;
    [SerializeField] private GameObject GoDeal;
    [SerializeField] private Text TxtDeal;
    [SerializeField] private GameObject BtnApple;
    [SerializeField] private GameObject BtnSure;
    [SerializeField] private GameObject BtnCancel;
    [SerializeField] private GameObject BtnLogOn;
    [SerializeField] private Button BtnReg;
    [SerializeField] private Text TxtTitle;
    [SerializeField] private Text TxtFontText;
    [SerializeField] private Text TxtAnd;
    [SerializeField] private GameObject TxtAgreement;
    [SerializeField] private GameObject TxtPrivacy;

    [SerializeField] private Sprite ImgSelected;
    [SerializeField] private Sprite ImgUnSelected;

    [SerializeField] private Button Agreement;
    [SerializeField] private Button Privacy;
    [SerializeField] private Button BtnAgreement;
    [SerializeField] private Button BtnPrivacy;

    [SerializeField] private Dropdown DropdownLanguage;

    [SerializeField] private Sprite SpriteLogoEn;
    [SerializeField] private Image ImgLogo;

    private int languageIndex;

    /// <summary>
    /// Hides the Apple button once at init, so the "BtnApple" branch in OnBtnClick is reachable
    /// only if the button is shown again.
    /// </summary>
    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        TxtTitle.SetText(GameEntry.Localization.GetString("LogOn.Agreement"));
        BtnApple.SetActive(false);
    }

    protected override void OnOpen(object userData)
    {
        TxtFontText.SetText(GameEntry.Localization.GetString("LogOn.FontText"));
        TxtAnd.SetText(GameEntry.Localization.GetString("LogOn.And"));

        BtnLogOn.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.LogOn");
        BtnReg.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Reg");
        BtnSure.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Sure");
        BtnCancel.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Cancel");
        Agreement.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Agreement");
        Privacy.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Privacy");
        BtnAgreement.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Agreement");
        BtnPrivacy.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Privacy");

        // Only English swaps the logo; any other language keeps the sprite assigned in the scene.
        if (GameEntry.Localization.CurrLanguage == Language.English)
        {
            ImgLogo.sprite = SpriteLogoEn;
        }

        // A saved Apple id wins over saved mobile credentials, and the terms panel is considered
        // only when neither is stored, so returning users skip it.
        if (PlayerPrefs.HasKey(CommonConst.AppleId))
        {
            GameEntry.Data.Cache.AppleLogOn = true;
            GameEntry.Http.SendProto(new AccountLogonProto() { AppleId = PlayerPrefs.GetString(CommonConst.AppleId) }, OnAccountLogOn);
        }
        else if (PlayerPrefs.HasKey(CommonConst.Mobile) && PlayerPrefs.HasKey(CommonConst.Pwd))
        {
            GameEntry.Http.SendProto(new AccountLogonProto()
            {
                Mobile = PlayerPrefs.GetString(CommonConst.Mobile),
                PwdMd5 = PlayerPrefs.GetString(CommonConst.Pwd)
            }, OnAccountLogOn);
        }
        else if (!PlayerPrefs.HasKey(CommonConst.ShowDealForm))
        {
            GoDeal.SetActive(true);
            BtnSure.GetComponent<Button>().Select();
        }

        // Index 0 means Chinese and any other language maps to 1, so the dropdown options must
        // keep that order.
        if (GameEntry.Localization.CurrLanguage == Language.Chinese)
        {
            languageIndex = 0;
            DropdownLanguage.value = languageIndex;
        }
        else
        {
            languageIndex = 1;
            DropdownLanguage.value = languageIndex;
        }
        // The listener is attached after the value is set above, so that assignment does not start
        // the change dialog; OnClose removes it again so reopening the form does not register it
        // twice.
        DropdownLanguage.onValueChanged.AddListener(OnDropDownValueChange);
    }

    /// <summary>
    /// Example: current language English (index 1), user picks 0, the confirm dialog opens; on
    /// cancel, value is reset to 1, which raises this handler again with i == 1, and the early
    /// return stops a second dialog.
    /// </summary>
    private void OnDropDownValueChange(int i)
    {
        if (i == languageIndex) return;
        GameEntry.UI.OpenDialogForm(DialogFormType.Confirm, GameEntry.Localization.GetString("Common.ChangeLanguage"), GameEntry.Localization.GetString("Dialog.Title"), 
            new BaseAction(() =>
        {
            // Goes by the visible caption text, not by i, so the option label must read exactly
            // "English" for English to be chosen.
            if (DropdownLanguage.captionText.text == "English")
            {
                PlayerPrefs.SetString(CommonConst.Language, Language.English.ToString());
            }
            else
            {
                PlayerPrefs.SetString(CommonConst.Language, Language.Chinese.ToString());
            }
            // Only the stored preference is written before quitting; nothing on this form is
            // relabelled.
            Application.Quit();
        }), new BaseAction(() =>
        {
            DropdownLanguage.value = languageIndex;
        }));
    }

    protected override void OnBeforeDestroy()
    {
        TgAgree = null;
        TxtDeal = null;
        GoDeal = null;
        BtnApple = null;
    }

    /// <summary>
    /// Routing depends on GameObject names, so renaming a button in the scene silently drops its
    /// handling here.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnApple":
                if (!CheckAgree()) return;
                AppleLogOn();
                break;
            case "BtnReg":
                if (!CheckAgree()) return;
                GameEntry.UI.OpenUIForm(UIFormId.UIReg);
                break;
            case "BtnLogOn":
                if (!CheckAgree()) return;
                GameEntry.UI.OpenUIForm(UIFormId.UIPhoneLogOn);
                break;
            case "BtnAgreement":
                LoadDeal(DealType.Agreement);
                break;
            case "BtnPrivacy":
                LoadDeal(DealType.Privacy);
                break;
            case "BtnSure":
                // Records that the terms were accepted so OnOpen will not show the panel again,
                // then moves focus to the log-on button.
                PlayerPrefs.SetString(CommonConst.ShowDealForm, "true");
                GoDeal.SetActive(false);
                BtnLogOn.GetComponent<Button>().Select();
                break;
            // Closing or declining the terms panel exits the app rather than leaving the form
            // usable.
            case "BtnDealClose":
            case "BtnCancel":
                Application.Quit();
                break;
            // The Agreement and Privacy tabs each show one text block, set the title, and swap the
            // selected and unselected sprites between the two tab buttons.
            case "Agreement":
                TxtAgreement.SetActive(true);
                TxtPrivacy.SetActive(false);
                TxtTitle.SetText(GameEntry.Localization.GetString("LogOn.Agreement"));

                Agreement.transform.GetComponent<Image>().sprite = ImgSelected;
                Privacy.GetComponent<Image>().sprite = ImgUnSelected;
                break;
            case "Privacy":
                TxtAgreement.SetActive(false);
                TxtPrivacy.SetActive(true);
                TxtTitle.SetText(GameEntry.Localization.GetString("LogOn.Privacy"));

                Agreement.GetComponent<Image>().sprite = ImgUnSelected;
                Privacy.transform.GetComponent<Image>().sprite = ImgSelected;
                break;
        }
    }

    /// <summary>
    /// Shows a one-second tip and returns false when the toggle is off; viewing the agreement or
    /// privacy pages is not gated by this.
    /// </summary>
    private bool CheckAgree()
    {
        if (TgAgree.isOn == false)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("LogOn.CheckAgree"), 1f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Any type other than Privacy opens the agreement page, both built on the account web address
    /// from the Http component.
    /// </summary>
    private void LoadDeal(DealType type)
    {
        if (type == DealType.Privacy)
        {
            Application.OpenURL(GameEntry.Http.RealWebAccount + "/yg/game/app/privacy");
        }
        else
        {
            Application.OpenURL(GameEntry.Http.RealWebAccount + "/yg/game/app/agreement");
        }
    }

    private void AppleLogOn()
    {
        // The cache flag tells OnAccountLogOn to persist the Apple id instead of the mobile
        // number.
        GameEntry.Data.Cache.AppleLogOn = true;
        GameEntry.Http.SendProto(new AccountLogonProto() { AppleId = "AppleTest" }, OnAccountLogOn);
    }

    protected override void OnClose()
    {
        DropdownLanguage.onValueChanged.RemoveListener(OnDropDownValueChange);
    }

    /// <summary>
    /// Shared callback for every log-on request on this form; the response is unpacked by
    /// RetValue.Pass and RetAccountLogonProto.GetEntity before the handler runs.
    /// </summary>
    private void OnAccountLogOn(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetAccountLogonProto.GetEntity(value, (proto) =>
            {
                // 记性id到本地
                if (GameEntry.Data.Cache.AppleLogOn)
                {
                    // Saving the returned id here is what lets the next OnOpen log on
                    // automatically.
                    PlayerPrefs.SetString(CommonConst.AppleId, proto.AppleId);
                }
                else
                {
                    // Only the mobile number is written on this path; the automatic mobile log-on
                    // in OnOpen also needs the Pwd key.
                    PlayerPrefs.SetString(CommonConst.Mobile, proto.Mobile);
                }

                // The account entity is updated with the full profile from the response, keyed by
                // the returned user id.
                GameEntry.Data.User.AccountId = proto.UserId;
                GameEntry.Data.User.AccountEntity.Update(proto.UserId,
                    proto.OpenId, proto.Mobile, proto.NickName, proto.ImgHead, proto.Score, proto.IsBind,
                    proto.DeviceId, proto.ImgBg, proto.ImgPet, proto.Vip, proto.ChallengeType);

                // 提示信息，跳转世界地图
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("LogOn.LogOnSuccess"), 1f, new BaseAction(() =>
                {
                    // Runs only after the success tip finishes, so the main form opens and the
                    // world-map state begins after the tip has been shown.
                    GameEntry.UI.OpenUIForm(UIFormId.UIMain);
                    GameEntry.Procedure.ChangeState(ProcedureState.WorldMap);
                }));
            });
        }, null);
    }
}
