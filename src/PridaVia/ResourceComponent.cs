/*
 * Holds inspector-set folder paths for UI forms, UI items, UI sources, game prefabs and audio, and
 * forwards asset loads to a ResourceManager that reports results through callbacks.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace PridaVia
{
    public class ResourceComponent : ADBaseComponent
    {
        [SerializeField]
        [Header("UIForm路径")]
        public string UIFormPath;

        [SerializeField]
        [Header("UIItem路径")]
        public string UIItemPath;

        [SerializeField]
        [Header("UI资源路径")]
        public string UISourcePath;

        [Header("游戏预设路径")]
        public string GamePrefabPath;

        [Header("特效声音路径")]
        public string AudioEfPath;

        [Header("背景声音路径")]
        public string AudioBgPath;
        private ResourceManager mResourceManager;

        /// <summary>
        /// The manager is built in the constructor rather than OnAwake, so it already exists before
        /// Awake runs.
        /// </summary>
        public ResourceComponent()
        {
            mResourceManager = new ResourceManager();
        }
        public override void ShutDown()
        {
            
        }

        /// <summary>
        /// Passes category, name and callback unchanged to the manager; the asset arrives through
        /// onComplete, not as a return value.
        /// </summary>
        public void LoadAsset<T>(ResourceCategory category, string name, BaseAction<T> onComplete) where T : UnityEngine.Object
        {
            mResourceManager.LoadAsset<T>(category, name, onComplete);
        }

        /// <summary>
        /// Loads a prefab by category and name.
        /// </summary>
        public void LoadAsset(ResourceCategory category, string name, BaseAction<GameObject> onComplete)
        {
            // Fixes T to GameObject and takes the generic path.
            LoadAsset<GameObject>(category, name, onComplete);
        }
    }
}
