/*
 * Shows a voice on/off switch with Confirm and Cancel buttons. The switch flips a local flag and
 * swaps which of two objects is visible. Only Confirm writes the flag to the data cache and to
 * PlayerPrefs. On open, the flag is loaded from the cache and the caller's BaseParams is kept, so
 * its ActionParam1 callback can run after the form closes through Confirm or Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
namespace PridaVia
{
    public class UISoundSettingForm : UIFormBase
    {
        [SerializeField]
        private GameObject On;
        [SerializeField]
        private GameObject Off;
        [SerializeField]
        private Button BtnConfitm;
        [SerializeField]
        private Button BtnCancel;
        BaseParams baseParams;
        /// <summary>
        /// Local copy of the setting; BtnSwitch changes only this, so Cancel leaves the cache and
        /// the saved preference as they were.
        /// </summary>
        private bool VoiceOn = true;
        private void refreshButton()
        {
            if (this.VoiceOn)
            {
                this.On.SetActive(true);
                this.Off.SetActive(false);
            }
            else
            {
                this.On.SetActive(false);
                this.Off.SetActive(true);
            }
        }
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Kept so that both closing buttons can invoke the caller's ActionParam1 after
            // OnCloseForm.
            baseParams = userData as BaseParams;
            BtnConfitm.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Dialog.Confirm");
            BtnCancel.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Dialog.Cancel");
            VoiceOn = GameEntry.Data.Cache.VoiceOn;
            refreshButton();
        }
        protected override void OnBtnClick(GameObject go)
        {
            base.OnBtnClick(go);
            switch (go.name)
            {
                case "BtnSwitch":
                    VoiceOn = !VoiceOn;
                    refreshButton();
                    break;
                case "BtnConfirm":
                        GameEntry.Data.Cache.VoiceOn = this.VoiceOn;
                        // Stored as the text that bool.ToString gives, "True" or "False".
                        PlayerPrefs.SetString(CommonConst.VoiceOn, VoiceOn.ToString());
                        OnCloseForm();
                        baseParams.ActionParam1?.Invoke();
                    break;
                case "BtnCancel":
                        OnCloseForm();
                        baseParams.ActionParam1?.Invoke();
                    break;
            }
        }
        protected override void OnClose()
        {
            base.OnClose();
            BtnCancel.onClick.RemoveAllListeners();
            BtnConfitm.onClick.RemoveAllListeners();
        }
        protected override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            this.BtnCancel = null;
            this.BtnConfitm = null;
        }
    }
}
