/*
 * Forwards Unity EventSystem pointer and selection events to optional delegate fields, each
 * invoked with this component's GameObject rather than the event data. Callers get the listener
 * through Get and assign only the delegates they need; unassigned delegates are skipped by the
 * null checks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PridaVia
{
    public class EventTriggerListener : EventTrigger
    {
        public delegate void VoidDelegate(GameObject go);

        public VoidDelegate onClick;
        public VoidDelegate onDown;
        public VoidDelegate onEnter;
        public VoidDelegate onExit;
        public VoidDelegate onUp;
        public VoidDelegate onSelect;
        public VoidDelegate onUpdateSelected;
        public VoidDelegate onCancel;

        /// <summary>
        /// Returns the listener already on go or adds one, so repeated calls on the same object
        /// share one set of delegates.
        /// </summary>
        public static EventTriggerListener Get(GameObject go)
        {
            return go.GetOrAddComponent<EventTriggerListener>();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null) onClick(gameObject);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null) onDown(gameObject);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null) onEnter(gameObject);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null) onExit(gameObject);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (onUp != null) onUp(gameObject);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (onSelect != null) onSelect(gameObject);
        }

        public override void OnUpdateSelected(BaseEventData eventData)
        {
            if (onUpdateSelected != null) onUpdateSelected(gameObject);
        }

        public override void OnCancel(BaseEventData eventData)
        {
            if (onCancel != null) onCancel(gameObject);
        }

        /// <summary>
        /// Submit, raised by a keyboard or gamepad confirm on a selected object, goes to onClick,
        /// so one handler serves both clicks and submits; there is no separate submit delegate.
        /// </summary>
        public override void OnSubmit(BaseEventData eventData)
        {
            if (onClick != null) onClick(gameObject);
        }
    }
}
