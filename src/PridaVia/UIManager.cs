/*
 * Opens and closes UI forms by id from the Sys_UIForm data table. A form that is already open, or
 * whose prefab load is still pending, is not opened again. Otherwise a hidden instance is taken
 * from the closed list, or a new one is loaded, stretched over its group and given its paused
 * open/close tween. Closing plays that tween backwards, and its rewind callback moves the form
 * from the open list to the closed list; for NORMAL style the close call does this itself.
 * CloseAllForm hides everything at once and destroys closed forms that are not locked.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

namespace PridaVia
{
    public class UIManager : ManagerBase, IDisposable
    {
        /// <summary>
        /// Forms currently shown, in opening order. IsExists and the close lookups scan it by
        /// FormId and take the first match.
        /// </summary>
        private LinkedList<UIFormBase> mOpenUIFormLst;
        /// <summary>
        /// Hidden form instances kept for reuse. GetCloseForm takes them out, and CloseAllForm
        /// destroys the ones that are not locked.
        /// </summary>
        private LinkedList<UIFormBase> mCloseUIFormLst;
        /// <summary>
        /// Ids whose prefab load is in flight, so a second OpenUIForm for the same id during the
        /// load does nothing.
        /// </summary>
        private HashSet<int> mOpeningUIFormList;

        public UIManager()
        {
            mOpenUIFormLst = new LinkedList<UIFormBase>();
            mCloseUIFormLst = new LinkedList<UIFormBase>();
            mOpeningUIFormList = new HashSet<int>();
        }

        /// <summary>
        /// Only empties the lists; the forms' GameObjects are not touched.
        /// </summary>
        public void Dispose()
        {
            mOpenUIFormLst.Clear();
            mCloseUIFormLst.Clear();
        }

        internal void OpenUIForm(int uiFormId, object userData = null, BaseAction<UIFormBase> onOpen = null)
        {
            // A form stays in the open list while its closing tween plays, so a reopen during that
            // time is ignored.
            if (IsExists(uiFormId))
            {
                return;
            }

            Sys_UIFormEntity uiFormEntity = GameEntry.DataTable.DataTableManager.Sys_UIForm.Get(uiFormId);
            if (uiFormEntity == null)
            {
                GameEntry.LogError(uiFormId + " 对应的UI窗体不存在");
                return;
            }

            // GetCloseForm removes the instance it returns from the closed list.
            UIFormBase formBase = GetCloseForm(uiFormId);
            if (mOpeningUIFormList.Contains(uiFormId))
            {
                return;
            }
            if (formBase == null)
            {
                // The id is marked before the asynchronous load and cleared first thing in its
                // callback, whether or not the prefab was found.
                mOpeningUIFormList.Add(uiFormId);
                GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIForm, uiFormEntity.Name, (uiFormGo) =>
                {
                    mOpeningUIFormList.Remove(uiFormId);
                    if (uiFormGo == null)
                    {
                        GameEntry.LogError(uiFormEntity.Name + " 对应的UI预制不存在");
                        return;
                    }

                    GameObject uiForm = GameObject.Instantiate(uiFormGo);
                    // Parents the new form under the transform of the group named in its table
                    // row.
                    uiForm.transform.SetParent(GameEntry.UI.GetUIGroup(uiFormEntity.UIGroupId).Group);
                    uiForm.transform.localPosition = Vector3.zero;
                    uiForm.transform.localScale = Vector3.one;

                    var uiRect = uiForm.GetComponent<RectTransform>();
                    // Zero insets on all four edges plus full anchors make the form's rect fill
                    // its group parent.
                    uiRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
                    uiRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 0, 0);
                    uiRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
                    uiRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
                    uiRect.anchorMin = Vector3.zero;
                    uiRect.anchorMax = Vector3.one;

                    formBase = uiForm.GetComponent<UIFormBase>();
                    // The table flags are stored as numbers, and only 1 counts as true.
                    formBase.Init(uiFormId, uiFormEntity.UIGroupId, uiFormEntity.DisableUILayer == 1, uiFormEntity.IsLock == 1, userData);
                    // The tween is built once per instance here. Reused forms replay it, so the
                    // reuse branch skips this step.
                    InitAnimation(formBase);
                    mOpenUIFormLst.AddLast(formBase);
                    // Activation lets Start run, which calls OnInit and the first Open with the
                    // userData passed to Init.
                    uiForm.SetActive(true);
                    // onOpen receives the form before its show animation starts.
                    onOpen?.Invoke(formBase);
                    StartShowForm(formBase, true);
                });
            }
            else
            {
                // Start does not run again on reactivation, so Open is called directly to store
                // the new userData and raise the sorting order.
                formBase.gameObject.SetActive(true);
                mOpenUIFormLst.AddLast(formBase);
                formBase.Open(userData, false);
                onOpen?.Invoke(formBase);
                StartShowForm(formBase, true);
            }
        }

        /// <summary>
        /// 当前窗体是否存在
        /// </summary>
        /// <param name="uiFormId"></param>
        /// <returns></returns>
        public bool IsExists(int uiFormId)
        {
            foreach (var item in mOpenUIFormLst)
            {
                if (item.FormId.Equals(uiFormId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取隐藏的界面
        /// </summary>
        /// <param name="uiFormId"></param>
        /// <returns></returns>
        public UIFormBase GetCloseForm(int uiFormId)
        {
            // Returns the first hidden instance with a matching id and unlinks it, so the caller
            // now owns it. Returns null when there is none.
            var node = mCloseUIFormLst.First;
            while (node != null)
            {
                if (node.Value.FormId == uiFormId)
                {
                    mCloseUIFormLst.Remove(node);
                    return node.Value;
                }
                node = node.Next;
            }
            return null;
        }

        internal void CloseAllForm()
        {
            var node = mOpenUIFormLst.First;
            while (node != null)
            {
                // next is saved first because CloseForm removes the current node from the open
                // list.
                var next = node.Next;
                // CloseForm hides each form at once, without its closing animation.
                CloseForm(node.Value);
                node = next;
            }

            var formNode = mCloseUIFormLst.First;
            while (formNode != null)
            {
                var next = formNode.Next;
                // Locked forms stay hidden in the closed list for reuse; the rest are destroyed.
                if (!formNode.Value.IsLock)
                {
                    mCloseUIFormLst.Remove(formNode);
                    GameObject.Destroy(formNode.Value.gameObject);
                }

                formNode = next;
            }
        }

        /// <summary>
        /// 关闭窗体根据窗体Id
        /// </summary>
        /// <param name="uiFormId"></param>
        internal void CloseUIForm(int uiFormId, object userData)
        {
            foreach (var item in mOpenUIFormLst)
            {
                if (item.FormId.Equals(uiFormId))
                {
                    // Only the first form with this id is closed. The break also ends the loop
                    // before the list can change under the enumerator, which NORMAL-style closing
                    // does at once.
                    CloseUIForm(item);
                    break;
                }

            }
        }

        /// <summary>
        /// 隐藏窗体
        /// </summary>
        /// <param name="uiFormId"></param>
        /// <param name="userData"></param>
        internal void HideUIForm(int uiFormId, object userData)
        {
            foreach (var item in mOpenUIFormLst)
            {
                if (item.FormId.Equals(uiFormId))
                {
                    if (!mOpenUIFormLst.Contains(item))
                    {
                        break;
                    }
                    // Unlike CloseUIForm, this skips the closing animation and hides the form
                    // straight away.
                    CloseForm(item);
                    break;
                }
            }
        }

        /// <summary>
        /// 关闭窗体根据窗体实体对象
        /// </summary>
        /// <param name="formBase"></param>
        internal void CloseUIForm(UIFormBase formBase)
        {
            // A form that is already closed or was never opened is ignored.
            if (mOpenUIFormLst.Contains(formBase))
            {
                // The form stays in the open list until the close tween rewinds, or is removed at
                // once for NORMAL style.
                StartShowForm(formBase, false);
            }
        }

        /// <summary>
        /// Moves the form from the open list to the closed list, hides it, then runs Close, which
        /// lowers the group sorting order. A form that is no longer open, such as one closed by
        /// CloseAllForm while its close tween still played, is left as it is.
        /// </summary>
        private void CloseForm(UIFormBase formBase)
        {
            if (!mOpenUIFormLst.Remove(formBase))
            {
                return;
            }
            mCloseUIFormLst.AddLast(formBase);
            formBase.gameObject.SetActive(false);
            formBase.Close();
        }

        /// <summary>
        /// 根据UIShowType设置打开或关闭窗体
        /// </summary>
        /// <param name="formBase"></param>
        /// <param name="isOpen"></param>
        private void StartShowForm(UIFormBase formBase, bool isOpen)
        {
            // The style picks the animation. Directional styles map to dirType 0 for top, 1 for
            // bottom, 2 for left and 3 for right.
            switch (formBase.UIShowStyle)
            {
                case UIShowStyle.NORMAL:
                    ShowNormal(formBase, isOpen);
                    break;
                case UIShowStyle.CENTERTOBIG:
                    ShowCenterToBig(formBase, isOpen);
                    break;
                case UIShowStyle.FROMTOP:
                    ShowFromDir(formBase, 0, isOpen);
                    break;
                case UIShowStyle.FROMBOTTOM:
                    ShowFromDir(formBase, 1, isOpen);
                    break;
                case UIShowStyle.FROMLEFT:
                    ShowFromDir(formBase, 2, isOpen);
                    break;
                case UIShowStyle.FROMRIGHT:
                    ShowFromDir(formBase, 3, isOpen);
                    break;
                default:
                    break;
            }
        }

        private AnimationCurve AnimationCurve(UIAnimType uIAnimType)
        {
            // Dap selects the second curve; Normal and any other value fall back to the normal
            // curve.
            switch (uIAnimType)
            {
                case UIAnimType.Normal:
                    return GameEntry.UI.UIAnimCurveNormal;
                case UIAnimType.Dap:
                    return GameEntry.UI.UIAnimCurveDap;
                default:
                    break;
            }

            return GameEntry.UI.UIAnimCurveNormal;
        }

        /// <summary>
        /// 动画类型：缩放，从上到下，从下到上，从左到右，从右到左
        /// </summary>
        /// <param name="formBase"></param>
        private void InitAnimation(UIFormBase formBase)
        {
            switch (formBase.UIShowStyle)
            {
                case UIShowStyle.CENTERTOBIG:
                    // The tween runs toward scale 1 and is paused and not auto-killed, so it can
                    // play forward to open and backward to close many times. OnRewind fires when a
                    // backward play reaches the start, and it then hides the form.
                    formBase.transform.DOScale(1, formBase.Duration).SetAutoKill(false).SetEase(AnimationCurve(formBase.UIAnimType)).Pause().OnRewind(() =>
                    {
                        CloseForm(formBase);
                    });
                    break;
                case UIShowStyle.FROMTOP:
                case UIShowStyle.FROMBOTTOM:
                case UIShowStyle.FROMLEFT:
                case UIShowStyle.FROMRIGHT:
                    // Sliding styles use the same pattern with the local origin as the end point.
                    // ShowFromDir places the form at its offset before playing forward.
                    formBase.transform.DOLocalMove(Vector3.zero, formBase.Duration, false).SetAutoKill(false).SetEase(AnimationCurve(formBase.UIAnimType)).Pause().OnRewind(() =>
                    {
                        CloseForm(formBase);
                    });
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 打开窗体根据动画类型
        /// </summary>
        /// <param name="formBase"></param>
        /// <param name="isOpen"></param>
        private void ShowNormal(UIFormBase formBase, bool isOpen)
        {
            if (isOpen)
            {
                // NORMAL has no tween, so opening only activates the form.
                formBase.gameObject.SetActive(true);
            }
            else
            {
                // Without a tween nothing rewinds, so the form is hidden right away.
                CloseForm(formBase);
            }
        }

        private void ShowCenterToBig(UIFormBase formBase, bool isOpen)
        {
            // Only an opening form starts from zero; a closing one shrinks from its current scale.
            formBase.gameObject.SetActive(true);
            if (isOpen)
            {
                // Starting from zero makes the form grow to full size over Duration, which is 0.2
                // seconds by default.
                formBase.transform.localScale = Vector3.zero;
                formBase.transform.DOPlayForward();
            }
            else
            {
                // Shrinking back ends in OnRewind, which calls CloseForm.
                formBase.transform.DOPlayBackwards();
            }
        }

        private void ShowFromDir(UIFormBase formBase, int dirType, bool isOpen)
        {
            Vector3 startPosition = Vector3.zero;
            switch (dirType)
            {
                case 0:
                    // For example, FROMTOP starts 1400 units above the centre and slides down to
                    // the local origin; left and right use 1000 units.
                    startPosition = new Vector3(0, 1400f, 0);
                    break;
                case 1:
                    startPosition = new Vector3(0, -1400f, 0);
                    break;
                case 2:
                    startPosition = new Vector3(-1000f, 0, 0);
                    break;
                case 3:
                    startPosition = new Vector3(1000f, 0, 0);
                    break;
                default:
                    break;
            }

            // Only an opening form starts at the offset; a closing one slides out from where it is.
            formBase.gameObject.SetActive(true);
            if (isOpen)
            {
                formBase.transform.localPosition = startPosition;
                formBase.transform.DOPlayForward();
            }
            else
            {
                // Sliding back ends in OnRewind, which calls CloseForm.
                formBase.transform.DOPlayBackwards();
            }
        }
    }
}
