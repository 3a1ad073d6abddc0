// Stand-in for the TooSimpleFramework UGUI outline effect: keeps the outline colour; there is no
// mesh to redraw.
using UnityEngine;

namespace TooSimpleFramework.UI
{
    public class OutlineEx : MonoBehaviour
    {
        public Color OutlineColor;

        public void Refresh()
        {
        }
    }
}
