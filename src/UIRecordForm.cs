/*
 * Shows the player's practice record. On opening it sends two requests with the current account
 * id, one for a per-session record list and one for the overall totals, and fills the form from
 * whichever response arrives. The totals go into two text fields. The list is built by loading the
 * UIStatisticsItem prefab once and making one copy per record under Container. With no records, a
 * dialog opens and its callback closes this form.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 练习记录
/// </summary>
public class UIRecordForm : PridaVia.UIFormBase
{

    [SerializeField]
    private Text TxtCount;//演奏数
    [SerializeField]
    private Text TxtTime;//演奏时间
    [SerializeField]
    private Transform Container;//列表容器
    [SerializeField]
    private Text TxtRecordTitle;//记录标题
    [SerializeField]
    private Text TxtCountTip;//演奏曲数
    [SerializeField]
    private Text TxtMode;//模式
    [SerializeField]
    private Text TxtBeats;//击打数
    [SerializeField]
    private Text TxtPracticeTime;//练习时间
    [SerializeField]
    private Text TxtCountSum;//演奏系数
    [SerializeField]
    private Text TxtTimeText;//演奏时间
    [SerializeField]
    private Text TxtAccuracy;//准确

    [SerializeField]
    private Button BtnClose;

    /// <summary>
    /// Sets every fixed caption, including the close button's child Text, from localization keys.
    /// The data fields TxtCount and TxtTime are left for OnGameTotalRecord.
    /// </summary>
    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        BtnClose.GetComponentInChildren<Text>().SetText(PridaVia.GameEntry.Localization.GetString("Sinal.Save"));

        TxtRecordTitle.SetText(PridaVia.GameEntry.Localization.GetString("Record.RecordTitle"));
        TxtCountTip.SetText(PridaVia.GameEntry.Localization.GetString("Record.CountTip"));
        TxtPracticeTime.SetText(PridaVia.GameEntry.Localization.GetString("Record.PracticeTime"));
        TxtMode.SetText(PridaVia.GameEntry.Localization.GetString("Record.Mode"));
        TxtBeats.SetText(PridaVia.GameEntry.Localization.GetString("Record.Beats"));
        TxtCountSum.SetText(PridaVia.GameEntry.Localization.GetString("Record.CountSum"));
        TxtTimeText.SetText(PridaVia.GameEntry.Localization.GetString("Record.Time"));
        TxtAccuracy.SetText(PridaVia.GameEntry.Localization.GetString("Record.Accuracy"));
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        // Both requests go out back to back with the same AccountId, and nothing orders their
        // callbacks; each callback writes only its own widgets, so either may finish first.
        var proto = new GameRecordProto
        {
            UserId = PridaVia.GameEntry.Data.User.AccountId,
        };
        PridaVia.GameEntry.Http.SendProto(proto, OnGameRecord);

        var totalProto = new GameRecordTotalProto
        {
            UserId = PridaVia.GameEntry.Data.User.AccountId,
        };
        PridaVia.GameEntry.Http.SendProto(totalProto, OnGameTotalRecord);
    }

    private void OnGameTotalRecord(PridaVia.HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetGameRecordTotalProto.GetEntity(value, (proto) =>
            {
                TxtCount.SetText((float)proto.TotalHits);
                TxtTime.SetText(TimeUtil.ToTimeString(proto.TotalTime));
            });
        });
    }

    private void OnGameRecord(PridaVia.HttpCallBackArgs args)
    {
        RetValue.Pass(args, (value) =>
        {
            RetGameRecordProto.GetEntity(value, (proto) =>
            {
                // Size decides whether the list is rebuilt, while the loop below walks
                // RecordList.Count, so the number of items made follows the list itself.
                if (proto.Size > 0)
                {
                    RemoveAllChild(Container);

                    // The prefab load is asynchronous; if it yields null the error is logged and
                    // no items are made. Each copy gets its record and its zero-based index i, so
                    // three records give indexes 0, 1 and 2.
                    PridaVia.GameEntry.Resource.LoadAsset<GameObject>(PridaVia.ResourceCategory.UIItem, "UIStatisticsItem",  (go) =>
                    {
                        if (go == null)
                        {
                            PridaVia.GameEntry.LogError("item UIStatisticsItem " + PridaVia.GameEntry.Localization.GetString("GameList.NotExist"));
                            return;
                        }

                        for (int i = 0; i < proto.RecordList.Count; i++)
                        {
                            GameObject itemGo = GameObject.Instantiate(go);
                            itemGo.transform.SetParent(Container);
                            // SetParent keeps the world transform by default, which can change the
                            // local scale under a scaled Container; forcing Vector3.one keeps
                            // every item at prefab scale.
                            itemGo.transform.localScale = Vector3.one;
                            itemGo.GetComponent<UIStatisticsItem>().Init(proto.RecordList[i], i);
                        }
                    });
                }
                else
                {
                    // With no records there is nothing to show, so the dialog's callback closes
                    // this form.
                    PridaVia.GameEntry.UI.OpenDialogForm(PridaVia.DialogFormType.Normal, PridaVia.GameEntry.Localization.GetString("Record.NoRecord"), PridaVia.GameEntry.Localization.GetString("Dialog.Title"), () =>
                     {
                         PridaVia.GameEntry.UI.CloseUIForm(this);
                     });
                }
            });
        });
    }

}
