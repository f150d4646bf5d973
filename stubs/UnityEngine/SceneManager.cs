// Stand-in for the Unity engine (UnityEngine.SceneManagement): plain working form so the app's scripts run; not Unity's code.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    // Scenes are not files here: loading destroys the old objects (not DontDestroyOnLoad), makes the scene active and raises
    // sceneLoaded, where the host builds the new scene's objects. During a frame the load happens at the end of that frame.
    public static class SceneManager
    {
        internal static string activeName = "";
        internal static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return Make(activeName); }

        public static void LoadScene(string sceneName)
        {
            // As in Unity, the scene changes at the end of the frame (the next frame when called between frames).
            pending = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineHost.BuildScenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded");
                return;
            }
            LoadScene(EngineHost.BuildScenes[sceneBuildIndex]);
        }

        internal static Scene Make(string name)
        {
            Scene s = new Scene();
            s.name = name;
            s.buildIndex = EngineHost.BuildScenes.IndexOf(name);
            return s;
        }

        internal static void RaiseLoaded(string name)
        {
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null) return;
            try { handler(Make(name), LoadSceneMode.Single); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            activeName = "";
            pending = null;
            sceneLoaded = null;
        }
    }
}
