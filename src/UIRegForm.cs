/*
 * Registers a new account from a phone number or email, a nickname, an SMS code and a password
 * typed twice. The send-code button checks the contact field, then runs a timed action that
 * disables the button, requests the code and writes a running count on its label until the action
 * ends and the button is restored. The register button repeats the contact check, then checks the
 * other fields in a fixed order and stops at the first failure with a tip before sending
 * AccountRegProto. On a zero MsgCode the reply is stored in PlayerPrefs and the user data, and
 * after a success tip the main form opens and the procedure moves to the world map.
 */
using UnityEngine;
using UnityEngine.UI;
using PridaVia;
using System;

public class UIRegForm : UIFormBase
{
    [SerializeField]
    private InputField InputPhone;
    [SerializeField]
    private InputField InputNick;
    [SerializeField]
    private InputField InputCode;
    [SerializeField]
    private InputField InputPwd;
    [SerializeField]
    private InputField InputVerify;
    [SerializeField]
    private Button BtnSend;

    [SerializeField]
    private Button BtnRegister;

    [SerializeField]
    private Text TxtRegTitle;//注册
    [SerializeField]
    private Text TxtPhoneOrEmail;//手机号或邮箱
    [SerializeField]
    private Text TxtEnterPhoneOrEmail;//输入手机号或邮箱
    [SerializeField]
    private Text TxtUserName;//昵称
    [SerializeField]
    private Text TxtEnterUserName;//输入用户名
    [SerializeField]
    private Text TxtCode;//验证码
    [SerializeField]
    private Text TxtEnterCode;//输入验证码
    [SerializeField]
    private Text TxtPassword;//密码
    [SerializeField]
    private Text TxtEnterPassword;//输入密码
    [SerializeField]
    private Text TxtPasswordVerify;//确认密码
    [SerializeField]
    private Text TxtVerifyPassword;//请确认密码


    /// <summary>
    /// Kept so OnBeforeDestroy can stop a timer that is still running; each SMSSend replaces it
    /// with a new action.
    /// </summary>
    private TimeAction action;

    protected override void OnInit(object userData)
    {
        TxtRegTitle.SetText(PridaVia.GameEntry.Localization.GetString("LogOn.Reg"));
        TxtPhoneOrEmail.SetText(PridaVia.GameEntry.Localization.GetString("Forget.PhoneNumber/Email"));
        TxtEnterPhoneOrEmail.SetText(PridaVia.GameEntry.Localization.GetString("Forget.EnterPhone/Email"));
        TxtUserName.SetText(PridaVia.GameEntry.Localization.GetString("Reg.UserName"));
        TxtEnterUserName.SetText(PridaVia.GameEntry.Localization.GetString("Reg.EnterUserName"));
        TxtCode.SetText(PridaVia.GameEntry.Localization.GetString("Forget.Code"));
        TxtEnterCode.SetText(PridaVia.GameEntry.Localization.GetString("Forget.EnterCode"));
        TxtPassword.SetText(PridaVia.GameEntry.Localization.GetString("Forget.Password"));
        TxtEnterPassword.SetText(PridaVia.GameEntry.Localization.GetString("PhoneLogOn.EnterPassword"));
        TxtPasswordVerify.SetText(PridaVia.GameEntry.Localization.GetString("Forget.PasswordVerify"));
        TxtVerifyPassword.SetText(PridaVia.GameEntry.Localization.GetString("Reg.VerifyPassword"));

        BtnSend.GetComponentInChildren<Text>().SetText(PridaVia.GameEntry.Localization.GetString("Forget.SendCode"));
        BtnRegister.GetComponentInChildren<Text>().SetText(PridaVia.GameEntry.Localization.GetString("LogOn.Reg"));
    }

    /// <summary>
    /// Stops any timer SMSSend started; action stays null if no code was ever requested through
    /// this form.
    /// </summary>
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        this.InputPhone = null;
        this.InputCode = null;
        this.InputPwd = null;
        this.InputVerify = null;
        this.BtnSend = null;
        if (action != null)
            action.Stop();
    }

    /// <summary>
    /// Buttons are told apart by GameObject name, so renaming a button in the scene drops its
    /// handler; any other name does nothing here beyond the base call.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnSend":
                SMSSend();
                break;
            case "BtnConfirm":
                this.AccountReg();
                break;
            default:
                break;
        }
    }

    private void SMSSend()
    {
        if (InputPhone.text.IndexOf("@") == -1 || InputPhone.text.IndexOf(".") == -1)
        {
            if (InputPhone.text.Length < 11)
            {
                PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.WrongPhoneNumber"), 1.0f);
                return;
            }
        }
        else
        {
            if (!StringUtil.VerificationEmai(InputPhone.text))
            {
                PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.WrongEmailAddress"), 1.0f);
                return;
            }
        }
        // The first callback disables BtnSend and sends the SMS request with the raw contact text.
        // The second writes each loop value into the button label. The last restores the localized
        // caption and re-enables the button.
        action = PridaVia.GameEntry.Time.CreateTimeAction().Init(0.0f, 1.0f, 60, () =>
        {
            BtnSend.interactable = false;
            var proto = new SmsSendProto
            {
                Mobile = InputPhone.text,
            };
            PridaVia.GameEntry.Http.SendProto(proto, OnSMSSend);
        }, (loop) =>
        {
            BtnSend.GetComponentInChildren<Text>().text = loop.ToString();
        },
            () =>
            {
                BtnSend.GetComponentInChildren<Text>().text = PridaVia.GameEntry.Localization.GetString("Forget.SendCode");
                BtnSend.interactable = true;
            })
            .Run();
    }

    /// <summary>
    /// Only a nonzero MsgCode is shown, as a tip for that system code; a successful send shows
    /// nothing, and the timed action started in SMSSend is not touched here.
    /// </summary>
    private void OnSMSSend(PridaVia.HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetSmsProto.GetEntity(value, (proto) =>
            {
                if (proto.MsgCode != 0)
                {
                    PridaVia.GameEntry.UI.OpenTipFormBySysCode(proto.MsgCode, 1.0f);
                }
            });
        });
    }

    private void AccountReg()
    {
        // Same contact check as in SMSSend; it runs again because the field may have been edited
        // after the code was sent.
        if (InputPhone.text.IndexOf("@") == -1 || InputPhone.text.IndexOf(".") == -1)
        {
            if (InputPhone.text.Length < 11)
            {
                PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.WrongPhoneNumber"), 1.0f);
                return;
            }
        }
        else
        {
            if (!StringUtil.VerificationEmai(InputPhone.text))
            {
                PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.WrongEmailAddress"), 1.0f);
                return;
            }
        }

        // Checks run in this order: nickname, code, password present, password at least 6
        // characters, confirmation present, exact match. The first failure shows its tip and
        // returns, so each click shows at most one tip. For example, password '12345' stops at the
        // length check, even when the confirmation is empty.
        if (string.IsNullOrEmpty(InputNick.text))
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Reg.EnterUserName"), 1.0f);
            return;
        }

        if (string.IsNullOrEmpty(InputCode.text))
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.EnterCode"), 1.0f);
            return;
        }
        if (string.IsNullOrEmpty(InputPwd.text))
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.Password"), 1.0f);
            return;
        }
        if (InputPwd.text.Length < 6)
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.Enter6DigitPassword"), 1.0f);
            return;
        }
        if (string.IsNullOrEmpty(InputVerify.text))
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.ReEnterPassword"), 1.0f);
            return;
        }
        if (!InputPwd.text.Equals(InputVerify.text))
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Forget.PasswordDiffer"), 1.0f);
            return;
        }

        // ChannelId comes from the current channel config; the password is sent as typed.
        var proto = new AccountRegProto
        {
            ChannelId = PridaVia.GameEntry.Data.Sys.CurrChannelConfig.ChannelId,
            Mobile = InputPhone.text,
            NickName = InputNick.text,
            SmsCode = InputCode.text,
            Pwd = InputPwd.text
        };
        PridaVia.GameEntry.Http.SendProto(proto, OnAccountReg);
    }

    public void OnAccountReg(PridaVia.HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetAccoutRegProto.GetEntity(value, (proto) =>
            {
                if (proto.MsgCode == 0)
                {

                    // The stored password is the lowercase MD5 of InputPwd.text, read from the
                    // field when the response arrives, so the field must still hold what was sent.
                    // AccountId is set before AccountEntity.Update, which gets the reply fields
                    // plus two literal zeros.
                    PlayerPrefs.SetString(CommonConst.Mobile, proto.Mobile);
                    PlayerPrefs.SetString(CommonConst.Pwd, EncryptUtil.Md5(InputPwd.text).ToLower());
                    PridaVia.GameEntry.Data.User.AccountId = proto.UserId;
                    PridaVia.GameEntry.Data.User.AccountEntity.Update(proto.UserId, proto.OpenId,
                        proto.Mobile, proto.NickName, proto.ImgHead, proto.Score,
                        proto.IsBind, proto.DeviceId, proto.ImgBg, proto.ImgPet,0, 0);
                    //注册成功，直接进入游戏
                    PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Reg.RegSuccess"), 1.0f, () =>
                    {
                        // Navigation waits for the success tip's callback, so the main form opens
                        // and the WorldMap state is entered only after the tip finishes.
                        PridaVia.GameEntry.UI.OpenUIForm(UIFormId.UIMain);
                        PridaVia.GameEntry.Procedure.ChangeState(PridaVia.ProcedureState.WorldMap);
                    });
                }
                else
                {
                    PridaVia.GameEntry.UI.OpenTipFormBySysCode(proto.MsgCode, 1.0f);
                }
            });
        });
    }
}
