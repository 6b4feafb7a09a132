// Stand-in for the Unity engine: SceneManager (no scene files; records names only).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "Main";
        public static string LastLoadedScene;

        public static Scene GetActiveScene() { return new Scene { name = active, buildIndex = 0 }; }
        // Stand-in only: the host names the scene it built.
        public static void SetActiveSceneName(string name) { active = name; }

        public static void LoadScene(string sceneName) { LastLoadedScene = sceneName; active = sceneName; }
        /// <summary>
        /// The mode is ignored: an Additive load still becomes the active scene, unlike Unity,
        /// where the active scene stays as it was.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }

        internal static void ResetScene() { active = "Main"; LastLoadedScene = null; }
    }
}
