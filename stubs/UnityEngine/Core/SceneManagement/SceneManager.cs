// Stand-in for UnityEngine.SceneManagement's SceneManager: loads the scenes the host registered (headless; see README).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { Engine.LoadScene(sceneName); return new AsyncOperation(); }
    }
}
