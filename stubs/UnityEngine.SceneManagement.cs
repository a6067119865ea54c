// Stand-in for the Unity engine: UnityEngine.SceneManagement. LoadScene queues the change; the host
// loop does it at the end of the frame (destroys the scene's objects except DontDestroyOnLoad ones,
// then builds the new scene with the builder registered through Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.QueueSceneChange(sceneName);
    }
}
