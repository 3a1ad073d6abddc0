/*
 * Shows the launch screen with preload progress. If the program was started with an --extraData
 * command-line argument, it also logs in a third-party user at the same time. Preload and quick
 * login may finish in either order: the Preloaded and Logined flags let whichever ends second move
 * on. After a login that means the main form and the world map; without a quick login the screen
 * is destroyed. A failed network start shows a retry count and an exit button.
 */
using PridaVia;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 初始界面逻辑处理界面
/// 负责初始界面显示逻辑
/// </summary>
public class UILaunchForm : UIFormBase
{

    #region Fields

    [SerializeField] private Text TxtSlogan;         //标语
    [SerializeField] private Text TxtTip;            //滚动条进度
    [SerializeField] private Image ImgLogo;                 //Logo   
    [SerializeField] private Scrollbar sbLoading;           //加载进度条
    [SerializeField] private Button BtnExit;

    [SerializeField] private Sprite SpriteLogoEn;
    private bool Logined;
    private bool Preloaded;
    private int retryCount;

    #endregion End Fields

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        // For English, the slogan, the tip and the logo are swapped.
        if (GameEntry.Localization.CurrLanguage == Language.English)
        {
            TxtSlogan.SetText("Never willing to practice until I have to practice");
            TxtTip.SetText("Loading");
            ImgLogo.sprite = SpriteLogoEn;
        }
        BtnExit.onClick.AddListener(OnExit);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.HideLaunchPanel, OnLaunchError);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.PreloadStart, OnPreloadBegin);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.PreloadProgress, OnPreloadUpdate);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.PreloadComplete, OnPreloadComplete);

        string extraDataArg = "";
        string[] args = System.Environment.GetCommandLineArgs();

        // Logs each argument except extraData ones, and keeps the last argument that contains the
        // marker.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].IndexOf("--extraData=") == -1)
            {
                Debug.Log(args[i]);
            }

            if (args[i].IndexOf("--extraData=") != -1)
            {
                extraDataArg = args[i];
            }
        }

        if (!String.IsNullOrEmpty(extraDataArg))
        {
            // Substring(12) removes the 12 characters of "--extraData="; the rest is read as
            // Base64, decoded as UTF-8 JSON and mapped onto ThirdPartyUser.
            ThirdPartyUser thirdPartyUser = LitJson.JsonMapper.ToObject<ThirdPartyUser>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(extraDataArg.Substring(12))));
            // Both name and uuid must be present; IsQuickLogin is set before the request, so a
            // preload that finishes first waits for the login.
            if (!String.IsNullOrEmpty(thirdPartyUser.name) && !String.IsNullOrEmpty(thirdPartyUser.uuid))
            {
                GameEntry.Data.Cache.IsQuickLogin = true;
                GameEntry.Http.SendProto(new QuickLoginProto()
                {
                    UuId = thirdPartyUser.uuid,
                    NickName = thirdPartyUser.name
                }, OnQuickLogin);
            }
            else
            {
                Debug.Log(string.Format("system error user name or uuid is empty"));
            }
        }
    }

    private void OnQuickLogin(HttpCallBackArgs args)
    {
        RetValue.Pass(args, value =>
        {
            RetQuickLogonProto.GetEntity(value, proto =>
            {
                // Logined lets a later preload completion go straight on to the main form.
                Logined = true;
                GameEntry.Data.User.AccountId = proto.UserId;
                GameEntry.Data.User.AccountEntity.Update(proto.UserId, proto.OpenId, proto.Mobile, proto.NickName
                    , proto.ImgHead, proto.Score, proto.IsBind, proto.DeviceId, proto.ImgBg, proto.ImgPet, proto.Vip, 0);
                // The preload may have completed before this reply.
                if (Preloaded)
                {
                    OnPreloadComplete(null);
                }
            });
        }, () =>
        {
            // A failed quick login goes on to the log-on form, as a start without one does.
            GameEntry.Data.Cache.IsQuickLogin = false;
            // With the preload done, OnPreloadComplete now destroys the screen because
            // IsQuickLogin is false; without it, the later preload completion does so.
            if (Preloaded)
            {
                OnPreloadComplete(null);
                GameEntry.Procedure.ChangeState(ProcedureState.LogOn);
            }
        });
    }

    private void OnPreloadUpdate(object userData)
    {
        BaseParams param = userData as BaseParams;
        // FloatParam1 is a 0 to 100 percentage, e.g. 42.6 shows "43%" and sets the bar size to
        // 0.426.
        TxtTip.SetText(string.Format("{0:f0}%", param.FloatParam1));
        sbLoading.size = param.FloatParam1 * 0.01f;
    }

    private void OnPreloadComplete(object userData)
    {
        Preloaded = true;
        // Without a quick login the screen just goes away; with one, it waits here until Logined
        // is set.
        if(!GameEntry.Data.Cache.IsQuickLogin)
        {
            Destroy(gameObject);
        }
        else
        {
            if(Logined)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UIMain);
                GameEntry.Procedure.ChangeState(ProcedureState.WorldMap);
            }
        }
    }

    private void OnPreloadBegin(object userData)
    {
        TxtTip.SetText("资源加载中");
    }


    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        BtnExit.onClick.RemoveListener(OnExit);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.HideLaunchPanel, OnLaunchError);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.PreloadStart, OnPreloadBegin);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.PreloadProgress, OnPreloadUpdate);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.PreloadComplete, OnPreloadComplete);
    }

    private void OnLaunchError(object userData)
    {
        // Each network failure raises the shown retry count and offers the exit button.
        retryCount++;
        TxtTip.SetText("网络初始化失败,正在重试第 " + retryCount.ToString() + " 次");
        BtnExit.gameObject.SetActive(true);
    }

    private void OnExit()
    {
        Application.Quit();
    }
}

/// <summary>
/// Target of the JSON decoded from --extraData; its field names match the JSON keys.
/// </summary>
public class ThirdPartyUser
{
    public string uuid;
    public string name;
}
