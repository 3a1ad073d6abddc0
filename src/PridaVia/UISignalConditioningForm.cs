/*
 * Lets the player view and change a MIDI delay through a slider and a text field that are kept in
 * step, with typed values held between -2000 and 2000. On open, the delay is loaded from the
 * shared data cache into delayValue. Both input paths write delayValue, Recover resets it and Save
 * reads it. Only Save changes the cache: it stores the value as a whole number and sends it to the
 * server, then shows a localized tip from inside the reply callbacks. Button clicks are routed by
 * the clicked object's name.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
namespace PridaVia
{
    public class UISignalConditioningForm:UIFormBase
    {
        [SerializeField]
        private Slider SignalConditionSlider;
        [SerializeField]
        private InputField TxtValue;
        [SerializeField]
        private Text TxtDelayAdjust;
        [SerializeField]
        private Text TxtMidiDelayTitle;
        [SerializeField]
        private GameObject GoDelayValue;
        [SerializeField]
        private GameObject Content;
        [SerializeField]
        private GameObject ContentBottom;
        [SerializeField]
        private Text TxtInstruction;
        [SerializeField]
        private Button BtnRecover;
        [SerializeField]
        private Button BtnSave;
        /// <summary>
        /// Working delay shared by the slider handler, the text handler, Recover and Save; it can
        /// differ from the cached delay until Save runs.
        /// </summary>
        private float delayValue;
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            delayValue = GameEntry.Data.Cache.MidiDelay;
            SignalConditionSlider.SetSliderValue(delayValue);
            TxtValue.text = delayValue.ToString();
        }
        protected override void OnBtnClick(GameObject go)
        {
            base.OnBtnClick(go);
            switch (go.name)
            {
                case "BtnRecover":
                    Recover();
                    break;
                case "BtnSave":
                    Save();
                    break;
            }
        }
        /// <summary>
        /// Resets the working value and both controls to 0 without touching the cache, so the
        /// stored delay only changes if Save is pressed afterwards.
        /// </summary>
        private void Recover()
        {
            TxtValue.text = 0.ToString();
            SignalConditionSlider.SetSliderValue(0);
            delayValue = 0;
        }
        private void Save()
        {
            // The cast drops any fraction typed into the text field, e.g. 12.7 is stored as 12;
            // the request then reads the value back from the cache, so the request and the cache
            // carry the same number.
            GameEntry.Data.Cache.MidiDelay = (int)delayValue;
            GameEntry.Http.SendProto(new MidiSettingSetProto() {UserId= GameEntry.Data.User.AccountId, DelayValue= GameEntry.Data.Cache.MidiDelay }, (args) => {
                RetValue.Pass(args, (value) =>
                {
                    RetMidiSettingSetProto.GetEntity(value, (proto) =>
                    {
                        GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1);
                    });
                });
            });
        }
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
            // The listener ignores the text argument it receives; valueTextChanged reads
            // TxtValue.text again itself.
            TxtValue.onValueChanged.AddListener((text) => { valueTextChanged(); });
            MethodExtensionForUnity.SetText(BtnRecover.GetComponentInChildren<Text>(), GameEntry.Localization.GetString("Sinal.Recover"));
            MethodExtensionForUnity.SetText(BtnSave.GetComponentInChildren<Text>(), GameEntry.Localization.GetString("Sinal.Save"));
            MethodExtensionForUnity.SetText(GoDelayValue.GetComponentInChildren<Text>(), GameEntry.Localization.GetString("Sinal.DelayValue"));
            MethodExtensionForUnity.SetText(Content.GetComponentInChildren<Text>(), GameEntry.Localization.GetString("Sinal.Content"));
            MethodExtensionForUnity.SetText(ContentBottom.GetComponentInChildren<Text>(), GameEntry.Localization.GetString("Sinal.ContentBottom"));
            MethodExtensionForUnity.SetText(TxtDelayAdjust, GameEntry.Localization.GetString("Sinal.DelayText"));
            MethodExtensionForUnity.SetText(TxtMidiDelayTitle, GameEntry.Localization.GetString("Sinal.MidiDelayTitle"));
            MethodExtensionForUnity.SetText(TxtInstruction, GameEntry.Localization.GetString("Sinal.Instruction"));
        }
        public void valueTextChanged()
        {
            float value;
            // Text that does not parse as a float, such as an empty field or a lone minus sign
            // while typing, is ignored and delayValue keeps its last value.
            if (float.TryParse(TxtValue.text,out value))
            {
                // Skipping equal values ends the round trip when the slider handler writes its own
                // value back into the text field.
                if (value!=delayValue)
                {
                    if (value > 2000)
                    {
                        value = 2000;
                        GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Sinal.ValueBig"),1);
                        // Writing the clamped text fires this handler again; that inner call
                        // parses 2000 while delayValue is still old, so it sets the slider and
                        // delayValue to 2000 before the outer call does the same.
                        TxtValue.text = value.ToString();
                    }
                    else if (value < -2000)
                    {
                        value = -2000;
                        GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("Sinal.ValueSmall"),1);
                        TxtValue.text = value.ToString();
                    }
                    SignalConditionSlider.SetSliderValue(value);
                    delayValue = value;
                }
            }
        }
        protected override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
        }
        /// <summary>
        /// Slider values are cut to whole numbers, e.g. 12.7 becomes 12; writing "12" into the text
        /// field reaches valueTextChanged, which finds it equal to delayValue and stops.
        /// </summary>
        private void OnSignalConditionSlider(float value)
        {
            delayValue = (int)value;
            TxtValue.text = delayValue.ToString();
        }
    }
}
