using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A slider that also reports the end of a drag, so a value is saved once the drag ends.
/// </summary>
public class UISlider : Slider, IEndDragHandler
{
    public Action onValueChangedEnd;

    public void OnEndDrag(PointerEventData eventData)
    {
        onValueChangedEnd?.Invoke();
    }
}
