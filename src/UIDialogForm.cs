/*
 * Reusable dialog whose layout is chosen by the type passed on open. It can be a plain message
 * with confirm and optional cancel callbacks, an account-deletion prompt, or a nickname change.
 * OnOpenSet shows or hides the content, tip, input and cancel controls and attaches button
 * listeners for that type. OnClose clears the input and removes every listener, so the next
 * opening starts without old handlers. Nickname change and account deletion send HTTP requests. A
 * successful deletion clears the stored log-on keys, closes all forms, clears the cache and
 * returns to the log-on procedure.
 */
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogForm : UIFormBase {
    [SerializeField]
    Text TxtTitle;

    [SerializeField]
    Text TxtContent;

    [SerializeField]
    Text TxtTip;

    [SerializeField]
    InputField InputContent;

    [SerializeField]
    Button BtnConfitm;

    [SerializeField]
    Button BtnCancel;

    /// <summary>
    /// Kept from OnOpen so the confirm and cancel listeners can call its callbacks when they are
    /// clicked.
    /// </summary>
    private BaseParams baseParams;
    protected override void OnOpen (object userData) {
        base.OnOpen (userData);
        // userData must be a BaseParams. IntParam1 selects the dialog type, StringParam1 is the
        // content and a non-empty StringParam2 overrides the title.
        baseParams = userData as BaseParams;
        OnOpenSet ((DialogFormType) baseParams.IntParam1);
        // The title check runs after OnOpenSet, so a title from the caller replaces the default
        // title set for each type.
        if (!string.IsNullOrEmpty (baseParams.StringParam2)) {
            TxtTitle.SetText (baseParams.StringParam2);
        }
        TxtContent.SetText (baseParams.StringParam1);
        BtnConfitm.GetComponentInChildren<Text> ().text = GameEntry.Localization.GetString ("Dialog.Confirm");
        BtnCancel.GetComponentInChildren<Text> ().text = GameEntry.Localization.GetString ("Dialog.Cancel");
    }

    protected override void OnClose () {
        base.OnClose ();
        InputContent.text = null;
        // Listeners are added on every open, so removing them here stops repeated openings from
        // stacking handlers and firing a callback twice.
        BtnCancel.onClick.RemoveAllListeners ();
        BtnConfitm.onClick.RemoveAllListeners ();
    }

    protected override void OnBeforeDestroy () {
        base.OnBeforeDestroy ();
        TxtTitle = null;
        TxtContent = null;
        TxtTip = null;
        InputContent = null;
        BtnCancel = null;
        BtnConfitm = null;
    }

    private void OnOpenSet (DialogFormType type) {
        switch (type) {
            case DialogFormType.Normal:
            case DialogFormType.Confirm:
                // Normal and Confirm share one layout; only Confirm shows the cancel button.
                BtnCancel.gameObject.SetActive (type == DialogFormType.Confirm);
                TxtContent.gameObject.SetActive (true);
                TxtTip.gameObject.SetActive (false);
                InputContent.gameObject.SetActive (false);
                TxtTitle.SetText (GameEntry.Localization.GetString ("Dialog.Title"));
                // Each button closes the dialog before running the caller's action, and a null
                // action is skipped.
                BtnConfitm.onClick.AddListener (() => {
                    GameEntry.UI.CloseUIForm (this);
                    baseParams.ActionParam1?.Invoke ();
                });
                BtnCancel.onClick.AddListener (() => {
                    GameEntry.UI.CloseUIForm (this);
                    baseParams.ActionParam2?.Invoke ();
                });
                break;
            case DialogFormType.LogOut:
                // Deletion shows the tip and the password input instead of the content. Confirm
                // runs LogOut without closing, so the dialog stays open while the request is
                // pending.
                BtnCancel.gameObject.SetActive (false);
                TxtContent.gameObject.SetActive (false);
                TxtTip.gameObject.SetActive (true);
                TxtContent.SetText (GameEntry.Localization.GetString ("Dialog.Quit"));
                TxtTip.SetText (GameEntry.Localization.GetString ("Common.DeleteAccount"));
                TxtTitle.SetText (GameEntry.Localization.GetString ("Common.LogOut"));
                InputContent.placeholder.GetComponent<Text> ().text = GameEntry.Localization.GetString ("Forget.EnterPassword");
                InputContent.gameObject.SetActive (true);
                BtnConfitm.onClick.AddListener (() => {
                    LogOut ();
                });
                break;
            case DialogFormType.ChangeNick:
                // Only the input is shown; the dialog stays open until the server accepts the
                // nickname.
                BtnCancel.gameObject.SetActive (false);
                TxtContent.gameObject.SetActive (false);
                TxtTip.gameObject.SetActive (false);
                TxtTitle.SetText (GameEntry.Localization.GetString ("Common.ChangeNick"));
                InputContent.placeholder.GetComponent<Text> ().text = GameEntry.Localization.GetString ("Common.NickTip");
                InputContent.gameObject.SetActive (true);
                BtnConfitm.onClick.AddListener (() => {
                    ChangeNick ();
                });
                break;
        }
    }

    private void ChangeNick () {
        // An empty nickname shows the hint tip and no request is sent.
        if (string.IsNullOrEmpty (InputContent.text)) {
            GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Common.NickTip"));
            return;
        }
        GameEntry.Http.SendProto (new UserUpdateinfoProto () { UserId = GameEntry.Data.User.AccountId, NickName = InputContent.text }, OnUserUpdateinfo);
    }

    private void OnUserUpdateinfo (HttpCallBackArgs args) {
        RetValue.Pass (args, (value) => {
            RetUserUpdateinfoProto.GetEntity (value, proto => {
                // MsgCode 0 counts as success. The nickname is read from InputContent again here,
                // so the stored name is whatever the field holds when the reply arrives.
                if (proto.MsgCode == 0) {
                    GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Forget.PasswordModified"));
                    GameEntry.Data.User.AccountEntity.NickName = InputContent.text;
                    // Dispatching UserSettingSuccess after updating AccountEntity lets listeners
                    // read the new nickname.
                    GameEntry.Event.CommonEvent.Dispatch (CommonEventId.UserSettingSuccess);
                    GameEntry.UI.CloseUIForm (this);
                } else {
                    GameEntry.UI.OpenTipFormBySysCode (proto.MsgCode);
                }

            });
        });
    }

    private void LogOut () {
        // Apple log-ons send the delete request without a password; other accounts must first
        // enter a non-empty password.
        if (GameEntry.Data.Cache.AppleLogOn) {
            GameEntry.Http.SendProto (new AccountDeleteProto (), OnAccountDelete);
        } else {
            if (string.IsNullOrEmpty (InputContent.text)) {
                GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Forget.EnterPassword"));
                return;
            }
            GameEntry.Http.SendProto (new AccountDeleteProto () { Pwd = InputContent.text }, OnAccountDelete);
        }
    }

    private void OnAccountDelete (HttpCallBackArgs args) {
        RetValue.Pass (args, (value) => {
            RetAccountDeleteProto.GetEntity (value, proto => {
                if (proto.IsSuccess) {
                    // The log-on kind decides which stored keys are removed: the Apple id, or the
                    // mobile number, password and voice setting. AppleLogOn is read here, before
                    // Cache.Clear runs below.
                    if (GameEntry.Data.Cache.AppleLogOn) {
                        PlayerPrefs.DeleteKey (CommonConst.AppleId);
                    } else {
                        PlayerPrefs.DeleteKey (CommonConst.Mobile);
                        PlayerPrefs.DeleteKey (CommonConst.Pwd);
                        PlayerPrefs.DeleteKey (CommonConst.VoiceOn);
                    }
                    // All forms are closed and the cache is cleared before switching to the log-on
                    // procedure.
                    GameEntry.UI.CloseAllForm ();
                    GameEntry.Data.Cache.Clear ();
                    GameEntry.Procedure.ChangeState (ProcedureState.LogOn);
                } else {
                    GameEntry.UI.OpenTipFormBySysCode (proto.MsgCode);
                }
            });
        });
    }
}
