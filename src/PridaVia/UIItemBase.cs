/*
 * Base component for pooled children of a form. Start makes sure the object has a Button and
 * routes its click to OnBtnClick, which by default plays effect 1001. UIFormBase.ChildDespawn
 * returns items to the pool and then calls OnDespawn, which stops their coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityMethodExtension;

namespace PridaVia
{
    public abstract class UIItemBase : MonoBehaviour
    {
        private Button btn;

        /// <summary>
        /// 按钮是否可交互
        /// </summary>
        public bool Interactable
        {
            // btn is assigned in Start, so this property relies on Start having run.
            get { return btn.interactable; }
            set { btn.interactable = value; }
        }

        private void Start()
        {
            btn = gameObject.GetOrAddComponent<Button>();
            btn.onClick.AddListener(BtnClick);
        }

        private void OnDestroy()
        {
            if (btn)
            {
                btn.onClick.RemoveListener(BtnClick);
                btn = null;
            }
            OnBeforeDestroy();
        }

        private void BtnClick()
        {
            OnBtnClick();
        }

        public virtual void OnDespawn()
        {
            StopAllCoroutines();
        }

        protected virtual void OnBtnClick()
        {
            GameEntry.Audio.PlayEFM(1001);
        }

        protected virtual void OnBeforeDestroy()
        {

        }
    }
}
