// Stand-in for the Super Text Mesh plug-in: a text label whose Text the console shows.
using UnityEngine.UI;

public class SuperTextMesh : Text
{
    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}
