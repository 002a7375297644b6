// Stand-in for UnityEngine.SceneManagement (Unity engine): one scene that never changes; a load request is only logged.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name
        {
            get { return "Main"; }
        }

        public int buildIndex
        {
            get { return 0; }
        }

        public bool isLoaded
        {
            get { return true; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }

        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneBuildIndex);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored, so Additive also only logs; Unity would open the scene beside
            // the current ones.
            LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
