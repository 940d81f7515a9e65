// Part of the stand-in for Unity's engine: scene loading; a scene is a builder the host registered by name.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly string mName;

        internal Scene(string name) { mName = name; }

        public string name { get { return mName ?? ""; } }
    }

    public static class SceneManager
    {
        internal static Scene sActive;

        public static Scene GetActiveScene() { return sActive; }

        // During a frame the load happens at its end; between frames at once.
        public static void LoadScene(string sceneName)
        {
            if (EngineHost.sInFrame)
                EngineHost.sLoads.Add(new AsyncOperation { mScene = sceneName });
            else
                EngineHost.LoadSceneNow(sceneName, false);
        }

        // Loads over the next frames; progress stays at 0.9 until allowSceneActivation.
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation { mScene = sceneName, mAdditive = mode == LoadSceneMode.Additive, mAsync = true, mFrame = Time.frameCount };
            EngineHost.sLoads.Add(op);
            return op;
        }
    }
}
