// Stand-in for the Super Text Mesh plug-in: a text label whose Text the console shows.
using UnityEngine;
using UnityEngine.UI;

public class SuperTextMesh : Text
{
    public Transform t
    {
        get { return transform; }
    }

    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}
