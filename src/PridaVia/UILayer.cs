using UnityEngine;
using System.Collections.Generic;
using System;

namespace PridaVia
{
    /// <summary>
    /// Set up in the inspector; BaseOrder is the sorting order the group starts counting from.
    /// </summary>
    [Serializable]
    public class UIGroup
    {
        public byte Id;
        public ushort BaseOrder;
        public Transform Group;
    }
    
    public class UILayer
    {
        private readonly Dictionary<byte, ushort> mUILayerDict;

        public UILayer()
        {
            mUILayerDict = new Dictionary<byte, ushort>();
        }

        /// <summary>
        /// A repeated Id overwrites the earlier BaseOrder.
        /// </summary>
        internal void Init(UIGroup[] groups)
        {
            for (int i = 0, count = groups.Length; i < count; i++)
            {
                UIGroup uiGroup = groups[i];
                mUILayerDict[uiGroup.Id] = uiGroup.BaseOrder;
            }
        }

        /// <summary>
        /// 设置窗体的Canvas组件的sortingOrder值使其符合层级关系
        /// </summary>
        /// <param name="formBase"></param>
        /// <param name="isAdd">会改变的层级值</param>
        internal void SetSortingOrder(UIFormBase formBase, bool isAdd)
        {
            // Forms whose group was never registered keep their canvas order unchanged.
            if (!mUILayerDict.ContainsKey(formBase.GroupId))
            {
                return;
            }
            if (isAdd)
            {
                // Each open form raises its group by 10, e.g. base 100: first form 110, second
                // 120; closing the second puts the group back to 110. ushort wraps if it goes
                // below zero or past 65535.
                mUILayerDict[formBase.GroupId] += 10;
            }
            else
            {
                mUILayerDict[formBase.GroupId] -= 10;
                // Open forms above the closing one move down into its place, so closing the first
                // of two leaves the second at 110 and the next form opens at 120, above it.
                foreach (UIFormBase form in formBase.transform.parent.GetComponentsInChildren<UIFormBase>())
                {
                    if (form.CurrCavas != null && !form.DisableUILayer && form.CurrCavas.sortingOrder > formBase.CurrCavas.sortingOrder)
                    {
                        form.CurrCavas.sortingOrder -= 10;
                    }
                }
            }

            // On close this writes the lowered value to the closing form's canvas as well.
            formBase.CurrCavas.sortingOrder = mUILayerDict[formBase.GroupId];
        }
    }
}
