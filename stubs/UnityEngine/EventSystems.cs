// Stand-in for the Unity engine (part: UnityEngine.EventSystems): handler interfaces, event data, EventTrigger,
// EventSystem with selection and a UI raycast over the open canvases.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Use() { m_Used = true; }
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        internal EventSystem currentInputModule;
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition;
        public int sortingOrder;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler,
        ISubmitHandler, ICancelHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { }
        public virtual void OnCancel(BaseEventData eventData) { }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;
        private GameObject m_selected;

        /// <summary>Made on first use when the scene has none, so it is never null.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_current == null) s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_current;
            }
            set { s_current = value; }
        }


        protected override void OnEnable()
        {
            if (s_current == null) s_current = this;
        }

        /// <summary>
        /// Unity logs an error and ignores a selection made while another select or deselect is
        /// being dispatched; this stub has no such guard, so a handler that selects again re-enters
        /// this method.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (ReferenceEquals(selected, m_selected)) return;
            var data = new BaseEventData(this) { selectedObject = selected };
            if (m_selected != null) Dispatch<IDeselectHandler>(m_selected, h => h.OnDeselect(data));
            m_selected = selected;
            if (selected != null) Dispatch<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        /// <summary>Graphics with raycastTarget under the screen point (pixels, origin bottom-left), front-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity gathers hits from every registered raycaster and sorts them. This stub scans
            // only the forms from ConsoleCommands.OpenForms, last form first, and tests the box
            // spanned by two corners of each Graphic's rect, edges included. It does not apply
            // masks, CanvasGroup blocksRaycasts or alpha thresholds.
            raycastResults.Clear();
            List<GameObject> forms = ConsoleCommands.OpenForms();
            for (int f = forms.Count - 1; f >= 0; f--)
            {
                GameObject form = forms[f];
                var root = (RectTransform)form.transform;
                for (Transform t = form.transform; t != null; t = t.m_parent)
                {
                    if (t is RectTransform rt && t.m_gameObject.FindComponent(typeof(Canvas)) != null) root = rt;
                }
                var hits = new List<RaycastResult>();
                foreach (GameObject go in ConsoleCommands.ActiveTree(form))
                {
                    var g = go.Find<UI.Graphic>();
                    if (g == null || !g.raycastTarget || !(go.transform is RectTransform r)) continue;
                    Rect rc = r.rect;
                    Vector2 a = (Vector2)root.InverseTransformPoint(r.TransformPoint(rc.min)) - root.rect.min;
                    Vector2 b = (Vector2)root.InverseTransformPoint(r.TransformPoint(rc.max)) - root.rect.min;
                    Vector2 p = eventData.position;
                    if (p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y))
                    {
                        hits.Add(new RaycastResult { gameObject = go, screenPosition = p, sortingOrder = form.Find<Canvas>().sortingOrder });
                    }
                }
                hits.Reverse();
                raycastResults.AddRange(hits);
            }
        }

        internal static void UpdateSelected()
        {
            EventSystem es = s_current;
            if (es == null || !es.isActiveAndEnabled || es.m_selected == null || !es.m_selected.activeInHierarchy) return;
            var data = new BaseEventData(es) { selectedObject = es.m_selected };
            Dispatch<IUpdateSelectedHandler>(es.m_selected, h => h.OnUpdateSelected(data));
        }

        /// <summary>Calls every component of the object that implements the handler; exceptions are logged.</summary>
        internal static bool Dispatch<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is T h) || c.m_destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                any = true;
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return any;
        }

        /// <summary>Sends to the object, or to its nearest ancestor that has a handler.</summary>
        internal static bool Bubble<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.m_parent)
            {
                if (Dispatch(t.m_gameObject, call)) return true;
            }
            return false;
        }
    }
}
