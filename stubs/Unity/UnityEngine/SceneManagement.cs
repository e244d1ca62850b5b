// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are built by the host on sceneLoaded.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal string sceneName;

        public string name
        {
            get { return sceneName ?? ""; }
        }
    }

    public static class SceneManager
    {
        private static readonly List<string> pending = new List<string>();
        private static Scene active;

        // Raised when a scene has loaded: the host builds the scene's objects here.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // As in Unity, the load happens at the start of the next frame (Engine.Frame): then every root object not
        // marked DontDestroyOnLoad is destroyed (OnDestroy runs) and sceneLoaded is raised.
        public static void LoadScene(string sceneName)
        {
            pending.Add(sceneName);
        }

        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                string sceneName = pending[0];
                pending.RemoveAt(0);
                foreach (Transform root in Engine.roots.ToArray())
                {
                    if (!root.gameObject.dontDestroyOnLoad)
                    {
                        Engine.DestroyNow(root.gameObject, true);
                    }
                }
                active = new Scene { sceneName = sceneName };
                UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
                if (handlers == null)
                {
                    continue;
                }
                foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(active, LoadSceneMode.Single);
                    }
                    catch (System.Exception e)
                    {
                        Engine.LogException(e);
                    }
                }
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene();
        }
    }
}
