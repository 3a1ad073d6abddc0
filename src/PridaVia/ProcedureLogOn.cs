/*
 * Log-on procedure that opens the UILogOn form on entry and closes every open UI form on leaving.
 */
using PridaVia;
using PridaVia.Manager;
using UnityEngine;

namespace PridaVia
{
    public class ProcedureLogOn:ProcedureBase
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.UI.OpenUIForm(UIFormId.UILogOn);
        }

        public override void OnLeave()
        {
            base.OnLeave();
            GameEntry.UI.CloseAllForm();
        }
    }
}
