// Stand-in for Unity's scene manager: the scene is built by the builder that the host registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame, removes every scene object that DontDestroyOnLoad does not keep
        /// and builds the named scene.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.sceneToLoad = sceneName;
        }
    }
}
