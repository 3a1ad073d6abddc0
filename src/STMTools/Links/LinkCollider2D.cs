/*
 * Makes a link clickable through 2D physics. A BoxCollider2D parented to the text grows over each
 * character of the link. Mouse down, enter and exit forward to the shared link handlers.
 */
namespace STMTools.Links
{
    using UnityEngine;
    using UnityEngine.Events;

    [RequireComponent(typeof(BoxCollider2D))]
    public class LinkCollider2D : LinkObject
    {
        BoxCollider2D box;

        internal override void Initialize(CharInfo charInfo, LinkController controller, string name, Link link, UnityEvent onEnter, UnityEvent onExit)
        {
            t = transform;
            go = gameObject;

            onClick = link.onClick;
            this.onEnter = onEnter;
            this.onExit = onExit;

            t.parent = controller.superTextMesh.t;
            t.name = name;

            box = t.GetComponent<BoxCollider2D>();

            bounds = new Bounds(charInfo.bounds.center, charInfo.bounds.size);
            this.controller = controller;
            SetBoundingBox();
            // Called with the same character the bounds came from, so the size does not change,
            // but the link index and last character index get set.
            Encapsulate(charInfo);
        }

        void SetBoundingBox()
        {
            t.localPosition = bounds.min;
            box.size = bounds.size;
            // A half-size offset shifts the box from centered on the transform to starting at it.
            // Example: bounds min (1,2), size (4,2) gives position (1,2) and offset (2,1),
            // covering (1,2) to (5,4).
            box.offset = box.size / 2;
        }

        internal override void Encapsulate(CharInfo charInfo)
        {
            bounds.Encapsulate(charInfo.bounds);
            SetBoundingBox();
            linkIndex = charInfo.linkIndex;
            lastCharacterIndex = charInfo.charIndex;
        }

        private void OnMouseDown()
        {
            OnClick();
        }

        private void OnMouseEnter()
        {
            OnEnter();
        }

        private void OnMouseExit()
        {
            OnExit();
        }
    }
}
