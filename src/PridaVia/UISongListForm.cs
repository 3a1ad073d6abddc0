/*
 * Implements Unity's drag and end-drag handler interfaces for its object, with both handler bodies
 * empty, so neither event has any effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace PridaVia
{
    public class UISongListForm : MonoBehaviour,IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private UIGameListForm gameListForm;
        public void OnDrag(PointerEventData eventData)
        {
        }
        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
