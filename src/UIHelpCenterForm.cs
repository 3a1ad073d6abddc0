/*
 * Shows the FAQ page. On open it sets the top title and requests up to 50 FAQ entries. When an
 * answer arrives, it clears the list container, loads the item prefab and builds one row per entry
 * after the first. The first entry goes straight into the detail pane. Clicking a row goes through
 * OnFAQClick, which fills the same pane and raises the same HelpSelect event.
 */
using System.Text;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIHelpCenterForm : UIFormBase, ILoadSprite
{
    [SerializeField]
    private Text helpTitle;
    [SerializeField]
    private Text helpTitleTop;
    [SerializeField]
    private Text helpText;
    [SerializeField]
    private Transform helpView;
    
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        helpTitleTop.SetText(GameEntry.Localization.GetString("HelpCenter.HelpTitleTop"));
        // The request runs asynchronously, so the list is built in the callback. Until the answer
        // arrives, the old rows from an earlier open stay visible.
        GameEntry.Http.SendProto(new FindFAQProto()
        {
            Limit = 50
        }, (args =>
        {
            RetValue.Pass(args, value =>
            {
                RetFindFAQProto.GetEntity(value,
                    proto =>
                    {
                        // Old rows are removed before new ones are added, so reopening the form
                        // does not stack a second copy of the list.
                        RemoveAllChild(helpView);
                        if (proto.Size > 0)
                        {
                            GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem,
                                "UIHelpItem", go =>
                                {
                                    // If the prefab fails to load, the error is logged and the
                                    // method returns early. This leaves the list empty and the
                                    // detail texts as they were.
                                    if (go == null)
                                    {
                                        GameEntry.LogError("item UIHelpItem " +
                                                           GameEntry.Localization.GetString("GameList.NotExist"));
                                        return;
                                    }

                                    // The loop starts at 1 because entry 0 is shown in the detail
                                    // pane instead of as a row. For example, with Size 5, entries
                                    // 1 to 4 become rows.
                                    for (int i = 1; i < proto.Size; i++)
                                    {
                                        GameObject itemGo = Instantiate(go);
                                        itemGo.transform.SetParent(helpView);
                                        itemGo.transform.localScale = Vector3.one;
                                        itemGo.GetComponent<UIHelpItem>().Init(proto.FAQList[i], OnFAQClick);
                                    }

                                    if (proto.Size > 0)
                                    {
                                        helpTitle.SetText(proto.FAQList[0].question);
                                        helpText.SetText(proto.FAQList[0].answer);
                                        // HelpSelect is sent with the FAQ id of the shown entry.
                                        GameEntry.Event.CommonEvent.Dispatch(
                                            CommonEventId.HelpSelect,
                                            GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(proto.FAQList[0].FAQId));
                                    }
                                });
                        }
                    });
            },null);
            
        }));
    }


    /// <summary>
    /// Each UIHelpItem receives this method through Init. A click copies that item's question and
    /// answer into the shared detail texts and dispatches HelpSelect with its FAQId, as the initial
    /// selection does.
    /// </summary>
    private void OnFAQClick(RetFindFAQProto.FAQItem item)
    {
        helpTitle.SetText(item.question);
        helpText.SetText(item.answer);
        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.HelpSelect,
            GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(item.FAQId));
    }
}
