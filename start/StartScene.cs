/*
 * Recreates the start scene in code. It builds a root canvas with three UI groups, then a
 * GameEntry object with the framework components and the values their inspector fields would hold.
 * It then adds three more standalone objects and puts the launch form into the first group.
 * Program calls Build once, with a server URL that has no trailing slash. Private serialized
 * fields of UIComponent and HttpComponent are filled by reflection through SetField.
 */
using System.Reflection;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Builds what the start scene held: the UI root canvas with its groups, the GameEntry object
    /// with every component and its inspector values, and the launch form.
    /// </summary>
    public static class StartScene
    {
        public static void Build(string serverUrl)
        {
            GameObject uiRoot = new GameObject("UIRoot");
            Canvas rootCanvas = uiRoot.AddComponent<Canvas>();
            CanvasScaler rootScaler = uiRoot.AddComponent<CanvasScaler>();
            // Group ids 1 to 3 get base sorting orders of 100, 1000 and 2000, so a later group
            // draws above an earlier one; the launch form goes into group 1.
            UIGroup[] groups = new UIGroup[]
            {
                CreateGroup(uiRoot, 1, 100),
                CreateGroup(uiRoot, 2, 1000),
                CreateGroup(uiRoot, 3, 2000)
            };

            // Inactive while the inspector values are set, so every Awake sees them.
            GameObject entry = new GameObject("GameEntry");
            entry.SetActive(false);
            entry.AddComponent<GameEntry>();
            DataComponent data = entry.AddComponent<DataComponent>();
            data.ChannelId = 1;
            data.AppVersion = "1.0.0";
            data.InnerVersion = 1;
            entry.AddComponent<LocalizationComponent>();
            UIComponent ui = entry.AddComponent<UIComponent>();
            SetField(ui, "UIRootCanvas", rootCanvas);
            SetField(ui, "UIRootCanvasScaler", rootScaler);
            SetField(ui, "UIGroups", groups);
            entry.AddComponent<EventComponent>();
            HttpComponent http = entry.AddComponent<HttpComponent>();
            // The normal and test account URLs are both set to the one server, so either choice
            // HttpComponent makes reaches it.
            SetField(http, "WebAccountUrl", serverUrl);
            SetField(http, "TestWebAccountUrl", serverUrl);
            AudioComponent audio = entry.AddComponent<AudioComponent>();
            audio.LocalEfAudioPath = "Audio/Local/";
            entry.AddComponent<PoolComponent>();
            ResourceComponent resource = entry.AddComponent<ResourceComponent>();
            resource.UIFormPath = "UIForms/";
            resource.UIItemPath = "UIItems/";
            resource.UISourcePath = "UISource/";
            resource.GamePrefabPath = "GamePrefabs/";
            resource.AudioEfPath = "Audio/Effect/";
            resource.AudioBgPath = "Audio/Bg/";
            entry.AddComponent<ProcedureComponent>();
            DataTableComponent dataTable = entry.AddComponent<DataTableComponent>();
            dataTable.LocalFilePath = "data/DataTable";
            entry.AddComponent<TimeComponent>();
            entry.AddComponent<FsmComponent>();
            entry.AddComponent<UsbComponent>();
            entry.AddComponent<BluetoothComponent>();
            entry.AddComponent<CacheComponent>();
            entry.SetActive(true);

            // These are added after GameEntry is active, so their Awake runs after every GameEntry
            // component has woken.
            new GameObject("UsbMidiAndroid").AddComponent<UsbMidiAndroid>();
            new GameObject("AlienGameManager").AddComponent<AlienGameManager>();
            new GameObject("GameGallery").AddComponent<GameGallery>();

            // The path uses the same UIForms/ prefix given to resource.UIFormPath above.
            GameObject launchForm = Object.Instantiate(Resources.Load<GameObject>("UIForms/UILaunchForm"));
            // Passing false for worldPositionStays keeps the prefab's own local layout inside the
            // group instead of preserving its world position.
            launchForm.transform.SetParent(groups[0].Group, false);
        }

        private static UIGroup CreateGroup(GameObject uiRoot, byte id, ushort baseOrder)
        {
            GameObject group = new GameObject("Group" + id);
            // Adding a RectTransform replaces the plain Transform, so the group lays out as a UI
            // element under the canvas.
            group.AddComponent<RectTransform>();
            group.transform.SetParent(uiRoot.transform, false);
            return new UIGroup() { Id = id, BaseOrder = baseOrder, Group = group.transform };
        }

        private static void SetField(object target, string name, object value)
        {
            // Looks up a public or non-public instance field by its exact name. A wrong name makes
            // GetField return null, and SetValue then throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
