/*
 * Runs a forgot-password form: the user enters a phone number or email, requests a code, then
 * submits the code with a new password. OnInit fills every label from localization keys, and
 * OnBtnClick sends clicks to SMSSend or AccountReset by button object name. SMSSend checks the
 * contact entry, then starts a timed action that disables the send button, posts the code request,
 * writes each loop value into the button label and restores it at the end. AccountReset checks all
 * fields in order and posts the reset request. Each HTTP reply comes back in the matching
 * callback, which shows a tip based on the returned code.
 */
using PridaVia;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIForgetForm : UIFormBase 
{
    /// <summary>
    /// Static labels; they get their localized text only in OnInit.
    /// </summary>
    [SerializeField]
    private Text TxtForgetPassword;
    [SerializeField]
    private Text TxtPhoneOrEmail;
    [SerializeField]
    private Text TxtEnterPhoneOrEmail;
    [SerializeField]
    private Text TxtCode;
    [SerializeField]
    private Text TxtEnterCode;
    [SerializeField]
    private Text TxtPassword;
    [SerializeField]
    private Text TxtEnterNewPassword;
    [SerializeField]
    private Text TxtPasswordVerify;
    [SerializeField]
    private Text TxtVerifyNewPassword;


    /// <summary>
    /// User entries read by SMSSend and AccountReset; AccountReset sends the text of all but
    /// InputVerify to the server.
    /// </summary>
    [SerializeField]
    private InputField InputPhone;
    [SerializeField]
    private InputField InputCode;
    [SerializeField]
    private InputField InputPwd;
    [SerializeField]
    private InputField InputVerify;


    [SerializeField]
    private Button BtnSend;
    [SerializeField]
    private Button BtnConfirm;
    /// <summary>
    /// Set by each SMSSend call that passes validation; OnBeforeDestroy stops it if it exists.
    /// </summary>
    private TimeAction action;

    protected override void OnInit(object userData)
    {
        TxtForgetPassword.SetText(GameEntry.Localization.GetString("Forget.ForgetPassword"));
        TxtPhoneOrEmail.SetText(GameEntry.Localization.GetString("Forget.PhoneNumber/Email"));
        TxtEnterPhoneOrEmail.SetText(GameEntry.Localization.GetString("Forget.EnterPhone/Email"));
        TxtCode.SetText(GameEntry.Localization.GetString("Forget.Code"));
        TxtEnterCode.SetText(GameEntry.Localization.GetString("Forget.EnterCode"));
        TxtPassword.SetText(GameEntry.Localization.GetString("Forget.Password"));
        TxtEnterNewPassword.SetText(GameEntry.Localization.GetString("Forget.EnterNewPassword"));
        TxtPasswordVerify.SetText(GameEntry.Localization.GetString("Forget.PasswordVerify"));
        TxtVerifyNewPassword.SetText(GameEntry.Localization.GetString("Forget.VerifyNewPassword"));
        BtnConfirm.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Dialog.Confirm");
        BtnSend.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Forget.SendCode");
    }

    protected override void OnBeforeDestroy()
    {
        InputPhone = null;
        InputCode = null;
        InputPwd = null;
        InputVerify = null;
        BtnSend = null;
        // The timed action's callbacks use BtnSend, which is nulled just above, so the action is
        // stopped here as well.
        if (action != null)
            action.Stop();
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Dispatch goes by GameObject name, so these strings must match the button object names
        // exactly; any other name does nothing.
        switch (go.name)
        {
            case "BtnSend":
                SMSSend();
                break;
            case "BtnConfirm":
                AccountReset();
                break;
            default:
                break;
        }
    }

    private void SMSSend()
    {
        // Input counts as an email only if it contains both "@" and "."; e.g. "a@b" has no "." so
        // it takes the phone branch and fails the length check (3 < 11).
        if (InputPhone.text.IndexOf("@") == -1 || InputPhone.text.IndexOf(".") == -1)
        {
            if (InputPhone.text.Length < 11)
            {
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.WrongPhoneNumber"));
                return;
            }
        }
        else
        {
            if (!StringUtil.VerificationEmai(InputPhone.text))
            {
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.WrongEmailAddress"));
                return;
            }
        }
        // The first callback disables the button before sending, so the request cannot be sent
        // again until the last callback re-enables it.
        action = GameEntry.Time.CreateTimeAction().Init(0, 1, 60,
        () =>
        {
            BtnSend.interactable = false;
            GameEntry.Http.SendProto(new SmsSendEditPWProto() { Mobile = InputPhone.text },OnSMSSend);
        }, (loop) =>
        {
            BtnSend.GetComponentInChildren<Text>().text = loop.ToString();
        }, () =>
        {
            BtnSend.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Forget.SendCode");
            BtnSend.interactable = true;
        }).Run();

    }

    private void OnSMSSend(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetSmsEditPwProto.GetEntity(value, (proto) => 
            {
                // A zero MsgCode means success and shows nothing; the send button stays under the
                // timer's control either way.
                if (proto.MsgCode != 0)
                {
                    GameEntry.UI.OpenTipFormBySysCode(proto.MsgCode);
                }
            });
        });
    }


    private void AccountReset()
    {
        // Only length is checked here, so an email of 11 or more characters also passes; the first
        // failed check shows one tip and returns.
        if (InputPhone.text.Length < 11)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.WrongPhoneNumber"));
            return;
        }
        if (string.IsNullOrEmpty(InputCode.text))
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.EnterCode"));
            return;
        }
        if (string.IsNullOrEmpty(InputPwd.text))
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.EnterPassword"));
            return;
        }
        // Runs after the empty check, so "abc12" (length 5) shows the six-character tip rather
        // than the empty-password one.
        if (InputPwd.text.Length < 6)
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.Enter6DigitPassword"));
            return;
        }
        if (string.IsNullOrEmpty(InputVerify.text))
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.ReEnterPassword"));
            return;
        }
        // Comparison is exact and case-sensitive, and InputVerify is used only for this check.
        if (!InputPwd.text.Equals(InputVerify.text))
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.PasswordDiffer"));
            return;
        }
        GameEntry.Http.SendProto(new AccountResetProto() { Mobile = InputPhone.text,SmsCode = InputCode.text,Pwd = InputPwd.text}, OnAccountReset);
    }

    public void OnAccountReset(HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetAccountResetProto.GetEntity(value, (proto) =>
            {
                if (proto.IsSuccess)
                {
                    // The form closes only from the tip's callback, after the success message has
                    // been shown.
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.PasswordModified"),1f,()=> 
                    {
                        GameEntry.UI.CloseUIForm(this);
                    });
                }
                else
                {
                    GameEntry.UI.OpenTipFormBySysCode(proto.MsgCode);
                }
            });
        });
    }
}
