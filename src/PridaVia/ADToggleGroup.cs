/*
 * Tracks the toggles registered with it and switches the others off whenever one reports itself
 * on. ADToggle manages its own membership as it is enabled, disabled or reassigned. ADToggle also
 * reads AllowSwitchOff to decide whether the last on toggle may turn off.
 */
using System.Collections.Generic;
using System.Linq;

namespace PridaVia
{
    using UnityEngine.EventSystems;
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("UI/ADToggle Group", 32)]
    [DisallowMultipleComponent]
    public class ADToggleGroup : UIBehaviour
    {
        // Whether all toggles of the group may be off at once.
        [SerializeField] private bool allowSwitchOff;

        public bool AllowSwitchOff
        {
            get { return allowSwitchOff; }
            set { allowSwitchOff = value; }
        }

        protected ADToggleGroup()
        { }

      
        /// <summary>
        /// Only toggles that were active when they registered are listed here, and RegisterToggle
        /// keeps out duplicates.
        /// </summary>
        List<ADToggle> toggles = new List<ADToggle>();

        private void ValidateToggleIsInGroup(ADToggle toggle)
        {
            if (toggle == null || !toggles.Contains(toggle))
                throw new System.ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
        }

        public void NotifyToggleOn(ADToggle toggle)
        {
            // disable all current toggles
            ValidateToggleIsInGroup(toggle);

            for (int i = 0; i < toggles.Count; i++)
            {
                if (toggles[i] == toggle)
                    continue;


                // Goes through each other toggle's Set. Because the notifying toggle is on,
                // AnyTogglesOn stays true and none of them turns itself back on.
                toggles[i].IsOn = false;

            }
        }

        public void RegisterToggle(ADToggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void RemoveToggle(ADToggle toggle)
        {
            if (toggles.Contains(toggle))
                toggles.Remove(toggle);
        }

        public bool AnyTogglesOn()
        {
            return toggles.Find((toggle) => toggle.IsOn) != null;
        }

        public IEnumerable<ADToggle> ActiveToggle()
        {
            // Where is lazy, so the result reflects the list and the toggle states at the moment
            // it is enumerated.
            return toggles.Where((toggle) => { return toggle.IsOn; });
        }

        /// <summary>
        /// Switch all toggles off (Used when we want all toggles off but allowSwitchOff you want them all to be off).
        /// </summary>
        public void SetAllToggleOff()
        {
            bool oldAllowSwitchOff = allowSwitchOff;
            // Raised so that each Set(false) skips the rule that turns the last on toggle back on;
            // the old value is restored after the loop.
            allowSwitchOff = true;
            for (int i = 0; i < toggles.Count; i++)
            {
                toggles[i].IsOn = false;
            }
            allowSwitchOff = oldAllowSwitchOff;
        }
    }
}
