// Stand-in for the Unity engine (not Unity's code): scenes, loaded by name from the host's registered builders.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string m_name;

        internal Scene(string name) { m_name = name; }

        public string name { get { return m_name ?? ""; } }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(Engine.s_activeScene); }

        // Takes effect at the end of the current (or next) frame.
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }
}
