using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One note glyph of a score, on the note prefabs. It keeps the piece it draws, its colour and
/// whether the approach marker (bullet) was shown ahead of a hittable note. Its marks are children
/// shown and hidden with SetActive: Head or Rest, Dot for the dotted values, Accent, Roll, Left or
/// Right for the hand, Beam (a line from the glyph before it) for a note of an eighth glyph or
/// shorter that the piece before it joins in its group, else Flag where the piece after it does
/// not join it either, Tie or Bracket (a line to the piece that ends it) and Bullet.
/// </summary>
public class BaseNote : MonoBehaviour
{
    private NoteItem mData;
    private bool mBulletShowed;

    [SerializeField] private GameObject Head;
    [SerializeField] private GameObject Rest;
    [SerializeField] private GameObject Dot;
    [SerializeField] private GameObject Accent;
    [SerializeField] private GameObject Roll;
    [SerializeField] private GameObject Left;
    [SerializeField] private GameObject Right;
    [SerializeField] private GameObject Beam;
    [SerializeField] private GameObject Flag;
    [SerializeField] private GameObject Tie;
    [SerializeField] private GameObject Bracket;
    [SerializeField] private GameObject Bullet;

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

        // A note drawn with a flag of its own: eighth, sixteenth or thirty-second, dotted or in triplets.
        bool Flagged(NoteItem item)
        {
            return item != null && !item.isRest && (int)item.length < (int)LengthType._4L && item.length != LengthType._4_3;
        }

        bool beamPrev = Flagged(data) && Flagged(prev) && prevNote != null && prev.setionPos / groupTicks == data.setionPos / groupTicks;
        bool beamNext = Flagged(data) && Flagged(next) && next.setionPos / groupTicks == data.setionPos / groupTicks;

        Head.SetActive(!data.isRest);
        Rest.SetActive(data.isRest);
        Dot.SetActive(data.length == LengthType._2_F || data.length == LengthType._4_F || data.length == LengthType._8_F || data.length == LengthType._16_F);
        Accent.SetActive(data.isForce);
        Roll.SetActive(data.isRoll);
        Left.SetActive(data.direction == NoteDirection.Left);
        Right.SetActive(data.direction == NoteDirection.Right);
        Beam.SetActive(beamPrev);
        if (beamPrev)
        {
            var line = (RectTransform)Beam.transform;
            line.sizeDelta = new Vector2(transform.localPosition.x - prevNote.transform.localPosition.x, line.sizeDelta.y);
        }
        Flag.SetActive(Flagged(data) && !beamPrev && !beamNext);
        Tie.SetActive(false);
        Bracket.SetActive(false);
        Bullet.SetActive(false);
    }

    public void FromConnectLine(BaseNote end)
    {
        Tie.SetActive(true);
        var line = (RectTransform)Tie.transform;
        line.sizeDelta = new Vector2(end.transform.localPosition.x - transform.localPosition.x, line.sizeDelta.y);
    }

    public void FromConnectLine3(BaseNote end)
    {
        Bracket.SetActive(true);
        var line = (RectTransform)Bracket.transform;
        line.sizeDelta = new Vector2(end.transform.localPosition.x - transform.localPosition.x, line.sizeDelta.y);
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
        Bullet.SetActive(true);
    }

    public void HideBullet()
    {
        Bullet.SetActive(false);
    }
}
