// Stand-in for the Unity engine, not the engine: scene loading. The host's part lays out each scene
// when sceneLoaded is raised; there are no scene files here.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "", pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>The load happens at the end of the frame, as in the engine.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => pending = sceneName;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            active = pending;
            pending = null;
            foreach (GameObject g in Host.objects.Where(g => g.transform.parent == null && !g.kept).ToList()) Host.Kill(g);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = "";
            pending = null;
        }
    }
}
