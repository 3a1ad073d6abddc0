/*
 * Start screen: the start button opens the mask transition, and the back button returns to the
 * world map.
 */
using DG.Tweening;
using UnityEngine;
using PridaVia;

public class UIAlienStartForm : UIFormBase
{
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnStart":
            {
                // The action given to the mask form closes this form and opens the main game form.
                GameEntry.UI.OpenUIForm(UIFormId.UIAlienMask, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset()
                    .SetAction(action: () =>
                    {
                        GameEntry.UI.CloseUIForm(this);
                        GameEntry.UI.OpenUIForm(UIFormId.UIAlienMain, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(0,0,0,0,0));
                    }));
                break;
            }
            case "BtnBack":
            {
                GameEntry.Procedure.ChangeState(ProcedureState.WorldMap);
                break;
            }
        }
    }
}
