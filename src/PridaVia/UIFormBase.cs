/*
 * Base component for a UI form. UIManager calls Init with the form's table data, and activating
 * the form then runs Start. Start wires every child Button to OnBtnClick, including inactive ones,
 * caches the Canvas and makes the first OnInit and Open calls. Later reopenings call Open
 * directly, and Close asks GameEntry.UI to lower the sorting order before OnClose. Subclasses
 * override the On* hooks. OnDestroy unhooks the buttons and kills tweens on the transform.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityMethodExtension;

namespace PridaVia
{
    public class UIFormBase : MonoBehaviour
    {
        /// <summary>
        /// Every Button under this form, collected once in Start and reused in OnDestroy to unhook
        /// the same listeners.
        /// </summary>
        private Button[] btnArr;

        /// <summary>
        /// 当前窗体的唯一Id
        /// </summary>
        public int InstanceId { get; private set; }
        /// <summary>
        /// 窗体Id
        /// </summary>
        public int FormId { get; private set; }
        /// <summary>
        /// 窗体组ID
        /// </summary>
        public byte GroupId { get; private set; }
        /// <summary>
        /// 当前窗体画布
        /// </summary>
        public Canvas CurrCavas { get; private set; }
        /// <summary>
        /// 关闭窗体时间
        /// </summary>
        public float CloseTime { get; private set; }
        /// <summary>
        /// 禁用ui窗体层级管理
        /// </summary>
        public bool DisableUILayer { get; private set; }
        /// <summary>
        /// 窗体加锁 常驻
        /// </summary>
        public bool IsLock { get; private set; }
        /// <summary>
        /// 窗体用户数据
        /// </summary>
        public object UserData { get; private set; }
        /// <summary>
        /// 打开或关闭动画效果持续时间
        /// </summary>
        [Header("打开或关闭动画效果持续时间")]
        public float Duration = 0.2f;
        [Header("UI动画类型")]
        public UIAnimType UIAnimType;
        [Header("UI打开方式")]
        public UIShowStyle UIShowStyle;

        /// <summary>
        /// UIManager calls this before it activates the form's GameObject, so these values are in
        /// place when Start runs OnInit and the first Open.
        /// </summary>
        internal void Init(int uiFormId, byte groupId, bool disableUILayer, bool isLock, object userData)
        {
            FormId = uiFormId;
            GroupId = groupId;
            DisableUILayer = disableUILayer;
            IsLock = isLock;
            UserData = userData;
        }

        private void Start()
        {
            // Passing true includes inactive buttons, so buttons shown later in the form's life
            // still get the click handler.
            btnArr = GetComponentsInChildren<Button>(true);
            for (int i = 0, count = btnArr.Length; i < count; i++)
            {
                EventTriggerListener.Get(btnArr[i].gameObject).onClick += BtnClick;
            }

            // CurrCavas must be set before Open, because the sorting order call writes to this
            // canvas.
            CurrCavas = gameObject.GetComponent<Canvas>();
            OnInit(UserData);

            // isFormInit true keeps the UserData stored by Init, so the first open runs OnInit and
            // OnOpen with the same object.
            Open(UserData, true);
        }

        private void BtnClick(GameObject go)
        {
            OnBtnClick(go);
        }

        /// <summary>
        /// Start runs only once per component, so UIManager calls this directly when it reuses a
        /// hidden form, passing false to store the new userData.
        /// </summary>
        internal void Open(object userData, bool isFormInit = false)
        {
            if (!isFormInit)
            {
                UserData = userData;
            }
            // Forms with DisableUILayer keep whatever sorting order their canvas already has.
            if (!DisableUILayer)
            {
                GameEntry.UI.SetSortingOrder(this, true);
            }
            OnOpen(userData);
        }

        /// <summary>
        /// 清理子物体
        /// </summary>
        /// <param name="trans"></param>
        internal void ChildDespawn(Transform trans)
        {
            // The Unity bool check skips null or destroyed transforms. GetComponentsInChildren
            // also returns an item on trans itself.
            if (trans && trans.childCount > 0)
            {
                var items = trans.GetComponentsInChildren<UIItemBase>();
                for (int i = 0; i < items.Length; i++)
                {
                    // Each item goes back to pool 2 first, then OnDespawn stops its coroutines.
                    GameEntry.Pool.GameObjectDespawn(2, items[i].transform);
                    items[i].OnDespawn();
                }
            }
        }

        internal void RemoveAllChild(Transform trans)
        {
            if (trans.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so childCount stays the same during
                // the loop and each index still points at the next child.
                for (int i = 0; i < trans.childCount; i++)
                {
                    Destroy(trans.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// UIManager calls this once the form is hidden. It mirrors Open by lowering the group
        /// order before OnClose.
        /// </summary>
        internal void Close()
        {
            if (!DisableUILayer)
            {
                GameEntry.UI.SetSortingOrder(this, false);
            }
            OnClose();
        }

        private void OnDestroy()
        {
            for (int i = 0; i < btnArr.Length; i++)
            {
                // Skips buttons already destroyed along with their own GameObjects.
                if (btnArr[i])
                {
                    EventTriggerListener.Get(btnArr[i].gameObject).onClick -= BtnClick;
                }
            }
            btnArr.SetNull();
            // Passing false kills tweens on the transform without completing them. This includes
            // the paused open and close tweens that UIManager built with auto-kill off.
            transform.DOKill(false);
            OnBeforeDestroy();
        }

        protected virtual void OnInit(object userData)
        {

        }

        protected virtual void OnOpen(object userData)
        {

        }

        protected virtual void OnClose()
        {

        }

        /// <summary>
        /// Names are compared case-insensitively, so a button named "btnclose" closes the form,
        /// while any other name only plays effect 1001.
        /// </summary>
        protected virtual void OnBtnClick(GameObject go)
        {
            Debug.Log(go);
            if (go.name.Equals("BtnClose", StringComparison.OrdinalIgnoreCase))
            {
                OnCloseForm();
            }
            else if (go.name.Equals("Top", StringComparison.OrdinalIgnoreCase))
            {
                OnCloseForm();
            }
            else
            {
                GameEntry.Audio.PlayEFM(1001);
            }
        }

        /// <summary>
        /// CloseUIForm starts the closing animation. The form leaves UIManager's open list only
        /// when that animation finishes, or at once for NORMAL style.
        /// </summary>
        protected virtual void OnCloseForm()
        {
            GameEntry.Audio.PlayEFM(1002);
            GameEntry.UI.CloseUIForm(this);
        }

        protected virtual void OnBeforeDestroy()
        {

        }

    }
}
