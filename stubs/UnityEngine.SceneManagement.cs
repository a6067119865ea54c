// Stand-in for the Unity engine: UnityEngine.SceneManagement. LoadScene queues the change; the host
// loop does it at the end of the frame (destroys the scene's objects except DontDestroyOnLoad ones,
// then builds the new scene with the builder registered through Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => !string.IsNullOrEmpty(name);
        public bool IsValid() => !string.IsNullOrEmpty(name);
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.QueueSceneChange(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.QueueSceneChange(sceneName);
        /// <summary>By build index: the order the host registered the scenes in.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.QueueSceneChange(Host.SceneNameAt(sceneBuildIndex));
        public static Scene GetActiveScene() => new Scene { name = Host.CurrentScene, buildIndex = Host.SceneIndexOf(Host.CurrentScene) };
        public static int sceneCount => string.IsNullOrEmpty(Host.CurrentScene) ? 0 : 1;
        public static int sceneCountInBuildSettings => Host.SceneCount;
    }
}
