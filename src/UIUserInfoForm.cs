/*
 * Shows the current account's nickname and ID, and its two buttons open the change-nickname and
 * log-out dialogs. OnInit registers the refresh once and OnBeforeDestroy removes it, so a
 * successful user-setting change updates the texts even while the form is closed. OnOpen runs the
 * same refresh directly, so each open shows current values.
 */
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 个人信息: the nickname and ID, with the dialogs that change the nickname and delete the
/// account.
/// </summary>
public class UIUserInfoForm : UIFormBase
{
    [SerializeField] private Text TxtNick;
    [SerializeField] private Text TxtId;

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.UserSettingSuccess, OnUserSettingSuccess);
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // Null is passed because the handler ignores its argument and reads the account entity
        // itself.
        OnUserSettingSuccess(null);
    }

    private void OnUserSettingSuccess(object userData)
    {
        TxtNick.SetText(GameEntry.Data.User.AccountEntity.NickName);
        TxtId.SetText("ID:" + GameEntry.Data.User.AccountEntity.OpenId);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Buttons are told apart by GameObject name, so a button renamed in the prefab no longer
        // matches a case and its click does nothing.
        switch (go.name)
        {
            case "BtnChangeNick":
                GameEntry.UI.OpenDialogForm(DialogFormType.ChangeNick);
                break;
            case "BtnLogOut":
                GameEntry.UI.OpenDialogForm(DialogFormType.LogOut);
                break;
        }
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.UserSettingSuccess, OnUserSettingSuccess);
    }
}
