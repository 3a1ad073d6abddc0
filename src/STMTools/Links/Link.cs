/*
 * A serializable label and click event; link objects take onClick from it when they are
 * initialized.
 */
namespace STMTools.Links
{
    using System;
    using UnityEngine.Events;

    [Serializable]
    public class Link
    {
        public string label = string.Empty;

        public UnityEvent onClick;
    }
}
