using UnityEngine;

/// <summary>
/// A nail of the hit-nail strip, on the nail prefab. The player gives it the time the hand sets it
/// (dropTime, a C3 note) and the time it is to be knocked (knockedTime, the paired B2 note), and
/// marks the hand's swing (droped) and the nail shown set (showNailed). The nail stands in its
/// brick from SetNail on and goes into it on KnockDown.
/// </summary>
public class Note_Nail : MonoBehaviour
{
    public bool droped;
    public bool showNailed;
    public float dropTime;
    public float knockedTime;
    public int b2Id;

    [SerializeField] private GameObject Nailed;
    [SerializeField] private GameObject Knocked;

    /// <summary>
    /// Back to the start: neither set nor knocked.
    /// </summary>
    public void Reset()
    {
        droped = false;
        showNailed = false;
        Nailed.SetActive(false);
        Knocked.SetActive(false);
    }

    public void SetNail()
    {
        Nailed.SetActive(true);
    }

    public void KnockDown()
    {
        Nailed.SetActive(false);
        Knocked.SetActive(true);
    }
}
