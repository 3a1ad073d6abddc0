using System;
using UnityEngine;
using UnityEngine.UI;

namespace PridaVia.Manager
{
}

namespace UnityMethodExtension
{
}

/// <summary>
/// Extension methods on engine types used by every form.
/// </summary>
public static class MethodExtensionForUnity
{
    public static void SetText(this Text text, string value, bool isAnimation = false)
    {
        text.text = value;
    }

    /// <summary>
    /// setNativeSize also sizes the image to the sprite.
    /// </summary>
    public static void SetImage(this Image image, Sprite sprite, bool setNativeSize = false)
    {
        image.sprite = sprite;
        if (setNativeSize)
        {
            image.SetNativeSize();
        }
    }

    /// <summary>
    /// Sets the value as a drag would, so onValueChanged runs when it changes.
    /// </summary>
    public static void SetSliderValue(this Slider slider, float value)
    {
        slider.value = value;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Sets every element to null; a null array is ignored.
    /// </summary>
    public static void SetNull(this Array arr)
    {
        if (arr != null)
        {
            Array.Clear(arr, 0, arr.Length);
        }
    }
}
