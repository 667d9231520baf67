// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes built by Runtime's registered builders).
namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene (only its name).</summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>Loads the scenes that the player registered with Runtime.RegisterScene.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Runtime.s_ActiveScene };
        }

        /// <summary>
        /// Next frame: destroys the scene objects that are not DontDestroyOnLoad, builds the named
        /// scene, and is then done.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Runtime.RequestSceneLoad(sceneName, op);
            return op;
        }
    }
}
