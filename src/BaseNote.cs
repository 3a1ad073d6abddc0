using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One note glyph of a score, on the note prefabs. It keeps the piece it draws, its colour and
/// whether the approach marker (bullet) was shown ahead of a hittable note.
/// </summary>
public class BaseNote : MonoBehaviour
{
    private NoteItem mData;
    private bool mBulletShowed;

    public Transform BulletParent
    {
        get { return transform.parent; }
    }

    /// <summary>Where the hit effect shows: above the note</summary>
    public Vector3 BulletLocalPosition
    {
        get { return transform.localPosition + new Vector3(0, 60, 0); }
    }

    public void Init(NoteItem data, NoteItem prev, NoteItem next, BaseNote prevNote, int groupTicks)
    {
        mData = data;
        mBulletShowed = false;
    }

    public void FromConnectLine(BaseNote end)
    {
    }

    public void FromConnectLine3(BaseNote end)
    {
    }

    public void SetColor(Color color)
    {
        GetComponent<Image>().color = color;
    }

    public bool IsShowBullet()
    {
        return mData != null && !mData.isRest;
    }

    public bool HasShowedBullet()
    {
        return mBulletShowed;
    }

    public void ShowBullet()
    {
        mBulletShowed = true;
    }

    public void HideBullet()
    {
    }
}
