/*
 * Sets up the root UI canvas and groups, then fronts a UIManager and a UILayer for opening,
 * closing, hiding and ordering forms. Awake computes the standard and current aspect ratios,
 * switches the screen to a chosen full-screen resolution or, when none is listed, sets the canvas
 * scaler match, then indexes the inspector groups by id and creates the manager and layer. Tip and
 * dialog helpers pack their arguments into a pooled BaseParams and open their form through
 * OpenUIForm. ShutDown clears the group index and disposes the manager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOVirtual;

namespace PridaVia
{
    public class UIComponent:ADBaseComponent
    {
        [SerializeField]
        [Header("标准分辨率宽度")]
        private int StandardWidth =720;

        [SerializeField]
        [Header("标准分辨率高度")]
        private int StandardHeight=1280;


        [SerializeField]
        [Header("释放间隔(秒)")]
        private float ClearInterval=120f;


        [SerializeField]
        [Header("根画布")]
        private Canvas UIRootCanvas;

        [SerializeField]
        [Header("根画布的缩放")]
        private CanvasScaler UIRootCanvasScaler;


        [Header("UI摄像机")]
        public Camera UICamera;


        [SerializeField]
        [Header("UI分组")]
        private UIGroup[] UIGroups;


        /// <summary>
        /// 下一次检查是否未释放时间
        /// </summary>
        private float mNextRunTime=0;

        /// <summary>
        /// 标准的宽高比
        /// </summary>
        private float mStandardScreen;
        /// <summary>
        /// 当前分辨率的宽高比
        /// </summary>
        private float mCurrScreen;


        [Header("UI回池后过期时间")]
        public float UIExpire = 120.0f;

        [Header("UI对象池中最大的数量")]
        public int UIPoolMaxCount = 5;

        /// <summary>
        /// 分组字典集合
        /// </summary>
        private Dictionary<byte, UIGroup> mUIGroupDict;
        private UIManager mUIManager;
        private UILayer mUILayer;

        [Header("UI动画曲线—普通")]
        public AnimationCurve UIAnimCurveNormal =new AnimationCurve(new Keyframe(0,0,0,1),new Keyframe(1, 1, 1, 0));
        [Header("UI动画曲线—跳动")]
        public AnimationCurve UIAnimCurveDap = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        protected override void OnAwake()
        {
            base.OnAwake();
            // The float cast avoids integer division: 720 / 1280 gives 0.5625 instead of 0.
            mStandardScreen = (float)StandardWidth / StandardHeight;
            // Same ratio for the actual screen; a 1080x2400 portrait screen gives 0.45, below the
            // 0.5625 standard.
            mCurrScreen = (float)Screen.width / Screen.height;


            Resolution[] resolutions = Screen.resolutions;
            // Picks the widest listed resolution and, among entries of that width, the shortest
            // height. For 1280x720, 1920x1080, 1920x1200 it takes 1920x1080 at the second entry
            // and keeps it at the third, because 1080 is not above 1200.
            if (resolutions.Length > 0)
            {
                // Seeding from the first entry means a single-entry list is used as it stands.
                int width = resolutions[0].width; int height = resolutions[0].height;
                for (int i = 0; i < resolutions.Length; i++)
                {
                    if (resolutions[i].width > width) { width = resolutions[i].width; height = resolutions[i].height; }
                    if (resolutions[i].width == width)
                        if (height > resolutions[i].height) { width = resolutions[i].width; height = resolutions[i].height; }
                }
                // The last argument requests full screen.
                Screen.SetResolution(width, height, true);
            }
            else
            {
                // The scaler match is set here only when no resolutions are listed; otherwise it
                // keeps its inspector value until FullFormCanvasScaler or NormalFormCanvasScaler
                // is called.
                NormalFormCanvasScaler();
            }


            mUIGroupDict = new Dictionary<byte, UIGroup>();
            // UIGroups must be assigned, since its Length is read; a repeated Id keeps the last
            // group with that id because the indexer overwrites.
            for(int i = 0; i < UIGroups.Length; i++)
            {
                UIGroup item = UIGroups[i];
                mUIGroupDict[item.Id] = item;
            }
            mUIManager = new UIManager();
            mUILayer = new UILayer();
            // The layer receives the same array in inspector order, while the dictionary only
            // serves lookups by id.
            mUILayer.Init(UIGroups);
        }

        public override void ShutDown()
        {
            // After this, GetUIGroup finds nothing and returns null for every id.
            mUIGroupDict.Clear();
            mUIManager.Dispose();
        }

        public void LoadingFormCanvasScaler()
        {
        }

        public Canvas MainCanvas()
        {
            return UIRootCanvas;
        }

        public void FullFormCanvasScaler()
        {
            // A match of 1 scales by height, keeping the vertical reference size regardless of
            // aspect.
            UIRootCanvasScaler.matchWidthOrHeight = 1;
        }
        public void NormalFormCanvasScaler()
        {
            // Uses the ratio captured in Awake. A screen narrower than standard matches width (0);
            // an equal or wider one matches height (1). With 0.45 < 0.5625 it picks 0, so the
            // 720-wide layout spans the screen width.
            UIRootCanvasScaler.matchWidthOrHeight = ((mCurrScreen < mStandardScreen ? 0 : 1));
        }
        /// <summary>
        /// Returns null for an unknown id instead of throwing, since TryGetValue leaves the out
        /// value at its default.
        /// </summary>
        public UIGroup GetUIGroup(byte id)
        {
            UIGroup group;
            mUIGroupDict.TryGetValue(id, out group);
            return group;
        }

        #region 界面管理
        /// <summary>
        /// userData and onOpen reach the manager unchanged; the tip and dialog helpers pass their
        /// BaseParams as userData.
        /// </summary>
        public void OpenUIForm(int uiFormId, object userData = null, BaseAction<UIFormBase>onOpen=null)
        {
            mUIManager.OpenUIForm(uiFormId, userData, onOpen);
        }

        public bool UIIsExists(int uiFormId)
        {
            return mUIManager.IsExists(uiFormId);
        }


        public void CloseUIForm(UIFormBase formBase)
        {
            mUIManager.CloseUIForm(formBase);
        }

        public void CloseAllForm()
        {
            mUIManager.CloseAllForm();
        }

        public void CloseUIForm(int uiFormId, object userData = null)
        {
            mUIManager.CloseUIForm(uiFormId, userData);
        }
        public void HideUIForm(int uiFormId, object userData = null)
        {
            mUIManager.HideUIForm(uiFormId,userData);
        }

        /// <summary>
        /// Delegates to the layer built from UIGroups in Awake; isAdd is passed through unchanged.
        /// </summary>
        public void SetSortingOrder(UIFormBase formBase, bool isAdd)
        {
            mUILayer.SetSortingOrder(formBase, isAdd);
        }

        #endregion

        /// <summary>
        /// The value is computed once in Awake and not refreshed if the screen size changes later.
        /// </summary>
        public float CurrentScreen()
        {
            return mCurrScreen;
        }

        #region 小程提示框
        /// <summary>
        /// The pooled BaseParams is reset before it is filled, so nothing from an earlier use
        /// remains. The text, the alive time (1 by default) and the callback go to the UITip form.
        /// </summary>
        public void OpenTipForm(string content, float alive = 1, BaseAction onComplete = null)
        {
            BaseParams param = GameEntry.Pool.DequeueClassObject<BaseParams>()
                .Reset()
                .SetString(content)
                .SetFloat(alive)
                .SetAction(onComplete);
            OpenUIForm(UIFormId.UITip, param);
        }

        public void OpenTipFormBySysCode(int sysCode, float alive = 1, BaseAction onComplete = null)
        {
            // The sys code becomes text through GameEntry.Data.Sys, then follows the normal tip
            // path with alive and onComplete unchanged.
            OpenTipForm(GameEntry.Data.Sys.GetSysCodeContent(sysCode), alive, onComplete);
        }
        #endregion

        #region 对话框
        public void OpenDialogFormBySysCode(int sysCode, DialogFormType dialogFormType = DialogFormType.Normal, BaseAction onConfirm = null,BaseAction onCancel = null)
        {
            // The title is passed as null, so only the sys-code text fills the dialog.
            OpenDialogForm(dialogFormType, GameEntry.Data.Sys.GetSysCodeContent(sysCode), null, onConfirm, onCancel);
        }
        public void OpenDialogForm(DialogFormType dialogFormType, string content = null, string title = null, BaseAction onConfirm = null, BaseAction onCancel = null  )
        {
            // The dialog type is sent as an int, the text as content then title, and the callbacks
            // as confirm then cancel. The whole set goes to the UIDialog form.
            BaseParams param = GameEntry.Pool.DequeueClassObject<BaseParams>()
                .Reset()
                .SetInt((int)dialogFormType)
                .SetString(content,title)
                .SetAction(onConfirm,onCancel);
            OpenUIForm(UIFormId.UIDialog,param);
        }
        #endregion
    }
}
