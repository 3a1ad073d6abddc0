// Stand-in for the Unity engine (part: UnityEngine.SceneManagement): there are no scenes here, so loading and
// unloading give AsyncOperations that are already done and change nothing.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return new AsyncOperation(); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return new AsyncOperation(); }
    }
}
