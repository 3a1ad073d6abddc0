using UnityEngine;

/// <summary>
/// A row of tabs, the children of this object; each tab's first child marks it selected.
/// </summary>
public class TabControl : MonoBehaviour
{
    public void UpdateTab(int index)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetChild(0).gameObject.SetActive(i == index);
        }
    }
}
