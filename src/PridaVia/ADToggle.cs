/*
 * A click-toggle for UI objects that can join an ADToggleGroup for radio-style behavior. Clicks
 * flip IsOn directly unless NeedCallBack is set. In that case only event 1008 flips it, and only
 * when its payload matches this GameObject's hash code. Every change goes through Set, which shows
 * or hides the graphic and lets the group switch the other members off. Group membership follows
 * the enabled state, and the serialized group field is kept while the toggle is disabled.
 */
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PridaVia
{
    using UnityEngine.EventSystems;
    using UnityEngine;
    [RequireComponent(typeof(RectTransform))]
    public class ADToggle : UIBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Gates Set: while false, assignments to IsOn are ignored, and neither the state nor the
        /// graphic changes.
        /// </summary>
        public bool Selectable = true;
        public bool NeedCallBack;
        public Graphic graphic;

        [SerializeField] private bool isOn;
        [SerializeField] private ADToggleGroup group;

        public bool IsOn
        {
            get { return isOn; }
            set { Set(value); }
        }

        public ADToggleGroup Group
        {
            get { return group; }
            set
            {
                SetToggleGroup(value, true);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GameEntry.Event.CommonEvent.AddEventListener(1008, OnCallBack);
            // Passes the current group with setMemberValue false. The toggle is removed and
            // registered again without the field changing. Because the old and new group match,
            // the group is not notified.
            this.SetToggleGroup(this.group, false);
            if (graphic)
            {
                graphic.gameObject.SetActive(IsOn);
            }
        }

        protected override void OnDisable()
        {
            GameEntry.Event.CommonEvent.RemoveEventListenr(1008, OnCallBack);
            // Null with setMemberValue false leaves the group field intact, so the next OnEnable
            // registers with it again.
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void OnCallBack(object userData)
        {
            VarInt id = userData as VarInt;
            if (id == this.gameObject.GetHashCode())
            {
                IsOn = !IsOn;
            }

            id.Release();

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!NeedCallBack)
            {
                IsOn = !IsOn;
            }
           
        }

        void Set(bool value)
        {
            if (isOn == value)
                return;

            if (Selectable)
            {
                isOn = value;
                if (graphic)
                {
                    graphic.gameObject.SetActive(isOn);
                }

                if (group != null && IsActive())
                {
                    // Once isOn has been written, AnyTogglesOn only reports on the other members.
                    // Example: turning off the only on toggle in a group with AllowSwitchOff false
                    // finds none on. IsOn = true then turns it back on, and the group switches the
                    // rest off.
                    if ((isOn || (!group.AnyTogglesOn() && !group.AllowSwitchOff)))
                    {
                        IsOn = true;
                        group.NotifyToggleOn(this);
                    }
                }
                Selectable = true;
            }
        }

        private void SetToggleGroup(ADToggleGroup group, bool setMemberValue)
        {
            ADToggleGroup oldGroup = this.group;

            // Sever connection from current group
            if (this.group != null)
                this.group.RemoveToggle(this);

            // Set new group
            if (setMemberValue)
                this.group = group;

            // Add to new group
            if (group != null && IsActive())
                group.RegisterToggle(this);

            // If we are in a new group, and this toggle is on, notify group.
            if (group != null && group != oldGroup && IsOn && IsActive())
                group.NotifyToggleOn(this);
        }
    }
}
