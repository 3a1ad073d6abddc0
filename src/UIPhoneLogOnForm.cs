/*
 * Drives a log-on screen that takes a phone number or email plus a password, checks them locally
 * and posts them to the server. OnOpen fills every label from localization, and button clicks are
 * routed by GameObject name either to the forgot-password form or to AccountLogOn. AccountLogOn
 * sends AccountLogonProto only after the local checks pass. OnAccountLogOn, the HTTP callback,
 * saves the credentials, updates the cached user and then moves on to the main form and the
 * world-map procedure.
 */
using System;
using PridaVia;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class UIPhoneLogOnForm : UIFormBase
{
    [SerializeField] private Text TxtLogOnTitle;
    [SerializeField] private Text TxtPhoneOrEmail;
    [SerializeField] private Text TxtEnterPhoneOrEmail;
    [SerializeField] private Text TxtPassword;
    [SerializeField] private Text TxtEnterPassword;

    [SerializeField] private InputField InputPhone;
    [SerializeField] private InputField InputPwd;
    [SerializeField] private Button BtnLogOn;
    [SerializeField] private Button BtnForgetPassword;

    protected override void OnOpen(object userData)
    {
        TxtLogOnTitle.SetText(GameEntry.Localization.GetString("LogOn.LogOn"));
        TxtPhoneOrEmail.SetText(GameEntry.Localization.GetString("Forget.PhoneNumber/Email"));
        TxtEnterPhoneOrEmail.SetText(GameEntry.Localization.GetString("Forget.EnterPhone/Email"));
        TxtPassword.SetText(GameEntry.Localization.GetString("Forget.Password"));
        TxtEnterPassword.SetText(GameEntry.Localization.GetString("PhoneLogOn.EnterPassword"));
        BtnLogOn.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.LogOn");
        BtnForgetPassword.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("LogOn.Forget");
    }

    protected override void OnBeforeDestroy()
    {
        InputPhone = null;
        InputPwd = null;
    }

    /// <summary>
    /// Dispatch goes by GameObject name, not by field, so the button objects must be named
    /// BtnForget and BtnConfirm for these cases to fire; any other name only reaches the base
    /// handler.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnForget":
                GameEntry.UI.OpenUIForm(UIFormId.UIForget);
                return;
            case "BtnConfirm":
                AccountLogOn();
                break;
        }
    }

    private void AccountLogOn()
    {
        // Text lacking either '@' or '.' is treated as a phone number and needs at least 11
        // characters. For example "abc@mail" has no dot, so it falls into the phone branch and its
        // 8 characters get the wrong-phone tip. Text containing both goes through VerificationEmai
        // instead.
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
            if (!InputPhone.text.VerificationEmai())
            {
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.WrongEmailAddress"));
                return;
            }
        }

        // The password is only checked for being non-empty; no length rule applies.
        if (string.IsNullOrEmpty(InputPwd.text))
        {
            GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Forget.EnterPassword"));
            return;
        }

        // The same Mobile field carries either the phone number or the email.
        GameEntry.Http.SendProto(new AccountLogonProto()
        {
            Mobile = InputPhone.text,
            Pwd = InputPwd.text
        }, OnAccountLogOn);
    }

    private void OnAccountLogOn(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetAccountLogonProto.GetEntity(value, proto =>
            {
                // Mobile is taken from the reply, while the stored password is the lowercase MD5
                // of whatever InputPwd holds when the reply arrives, not the raw text.
                PlayerPrefs.SetString(CommonConst.Mobile, proto.Mobile);
                PlayerPrefs.SetString(CommonConst.Pwd, EncryptUtil.Md5(InputPwd.text).ToLower());
                GameEntry.Data.User.AccountId = proto.UserId;
                GameEntry.Data.User.AccountEntity.Update(proto.UserId, proto.OpenId, proto.Mobile, proto.NickName, proto.ImgHead, proto.Score, proto.IsBind, proto.DeviceId, proto.ImgBg, proto.ImgPet,proto.Vip,proto.ChallengeType);
                // Navigation runs in the tip's callback, so the main form opens and the procedure
                // switches to WorldMap only after the success tip.
                GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("LogOn.LogOnSuccess"), 1.0f,
                    () =>
                    {
                        GameEntry.UI.OpenUIForm(UIFormId.UIMain);
                        GameEntry.Procedure.ChangeState(ProcedureState.WorldMap);
                    });
            });
        });
    }
}
