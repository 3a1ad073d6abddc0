/*
 * Makes a link clickable in a UI canvas. An invisible Image under the text grows over each
 * character of the link. Pointer click, enter and exit forward to the shared link handlers.
 */
namespace STMTools.Links
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class LinkObjectUI : LinkObject, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform tr;
        private Image image;

        internal override void Initialize(CharInfo charInfo, LinkController controller, string name, Link link, UnityEvent onEnter, UnityEvent onExit)
        {
            t = transform;
            // Parented before the bounds are applied, so the local position set later is relative
            // to the text.
            t.SetParent(controller.superTextMesh.t);
            go = gameObject;
            tr = t.GetComponent<RectTransform>();
            onClick = link.onClick;
            this.onEnter = onEnter;
            this.onExit = onExit;
            t.name = name;
            image = t.GetComponent<Image>();
            // A clear color draws nothing over the text, while the Image remains the graphic the
            // pointer handlers are raised on.
            image.color = Color.clear;
            bounds = new Bounds(charInfo.bounds.center, charInfo.bounds.size);
            this.controller = controller;
            SetBoundingBox();
            Encapsulate(charInfo);
        }

        void SetBoundingBox()
        {
            // Places the transform at the bounds center, which matches the rect only with a
            // centered pivot. Example: bounds min (1,2), size (4,2) gives position (3,3) and
            // sizeDelta (4,2).
            t.localPosition = bounds.min + bounds.size / 2;
            tr.sizeDelta = bounds.size;
        }

        internal override void Encapsulate(CharInfo charInfo)
        {
            bounds.Encapsulate(charInfo.bounds);
            SetBoundingBox();
            linkIndex = charInfo.linkIndex;
            lastCharacterIndex = charInfo.charIndex;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnExit();
        }
    }
}
