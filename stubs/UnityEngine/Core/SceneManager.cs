// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: a load destroys what is not kept; a scene holds nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<Tuple<Scene, AsyncOperation>> pending = new List<Tuple<Scene, AsyncOperation>>();
        static Scene active = new Scene(0, "Scene0");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(new Scene(sceneBuildIndex, "Scene" + sceneBuildIndex)); }

        /// <summary>
        /// Every name is accepted and given build index -1. Unity looks the name up in the build
        /// settings and reports the scene's real index.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(new Scene(-1, sceneName)); }

        static AsyncOperation Queue(Scene scene)
        {
            var operation = new AsyncOperation();
            pending.Add(Tuple.Create(scene, operation));
            return operation;
        }

        // Called by EngineLoop at the end of a frame: every root object not kept by DontDestroyOnLoad goes.
        internal static void RunPendingLoads()
        {
            foreach (var load in pending.ToArray())
            {
                if (!load.Item2.allowSceneActivation)
                {
                    continue;
                }
                pending.Remove(load);
                // Only Single mode is handled: the old roots are destroyed, and the new scene
                // brings in no objects of its own.
                foreach (var go in GameObject.all.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                    {
                        Object.DestroyNow(go);
                    }
                }
                active = load.Item1;
                Time.LevelLoaded();
                sceneLoaded?.Invoke(load.Item1, LoadSceneMode.Single);
                load.Item2.Finish();
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene(0, "Scene0");
            sceneLoaded = null;
        }
    }
}
