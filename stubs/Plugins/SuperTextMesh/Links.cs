// Stand-in for Super Text Mesh's link support (STMTools.Links): the base of a link hotspot over
// the text, the controller that owns the hotspots and the per-character info they grow from.
// Nothing here lays out text, so no hotspot is ever created.
using UnityEngine;
using UnityEngine.Events;

namespace STMTools.Links
{
    public abstract class LinkObject : MonoBehaviour
    {
        protected Transform t;
        protected GameObject go;
        protected UnityEvent onClick;
        protected UnityEvent onEnter;
        protected UnityEvent onExit;
        protected Bounds bounds;
        protected LinkController controller;
        protected int linkIndex;
        protected int lastCharacterIndex;

        internal abstract void Initialize(CharInfo charInfo, LinkController controller, string name, Link link, UnityEvent onEnter, UnityEvent onExit);

        internal abstract void Encapsulate(CharInfo charInfo);

        protected void OnClick()
        {
            onClick?.Invoke();
        }

        protected void OnEnter()
        {
            onEnter?.Invoke();
        }

        protected void OnExit()
        {
            onExit?.Invoke();
        }
    }

    public class LinkController : MonoBehaviour
    {
        public SuperTextMesh superTextMesh;
    }

    public class CharInfo
    {
        public Bounds bounds;
        public int linkIndex;
        public int charIndex;
    }
}
