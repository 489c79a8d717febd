// Stand-in for Unity (UnityEngine.SceneManagement): scenes are registered builders (extra RegisterScene); a single
// load destroys everything except DontDestroyOnLoad roots, runs the builder, then wakes what it built.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal string name;
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, SceneData unload, AsyncOperation op)> pending = new List<(string, LoadSceneMode, SceneData, AsyncOperation)>();
        internal static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        /// <summary>Where new root objects go: the scene whose builder is running, else the active (last single-loaded) scene.</summary>
        internal static SceneData buildingScene;
        internal static SceneData activeScene = new SceneData { name = "" };

        internal static bool HasPending => pending.Count > 0;

        /// <summary>Extra: registers the code that builds a scene (what Unity reads from the scene file).</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static int sceneCount => loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene { data = loaded[index] };

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>Runs at the end of the current frame, or at once when called outside StandIn.Frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Console.Error.WriteLine("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            pending.Add((sceneName, mode, null, null));
            if (!Engine.inFrame)
            {
                RunPending();
            }
        }

        /// <summary>
        /// Unlike Unity, this also unloads the last loaded scene; Unity refuses that. The returned
        /// op is marked done within RunPending, with no progress between frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = loaded.Find(s => s.name == sceneName);
            if (scene == null)
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add((null, LoadSceneMode.Additive, scene, op));
            if (!Engine.inFrame)
            {
                RunPending();
            }
            return op;
        }

        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, unload, op) = pending[0];
                pending.RemoveAt(0);
                if (unload != null)
                {
                    DestroyRoots(s => s == unload);
                    loaded.Remove(unload);
                    op.done = true;
                }
                else
                {
                    Load(name, mode);
                }
            }
        }

        static void DestroyRoots(Predicate<SceneData> which)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentField == null && go.scene != null && which(go.scene))
                {
                    Engine.DestroyNow(go);
                }
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                DestroyRoots(s => s != dontDestroyScene);
                loaded.Clear();
            }
            SceneData scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                activeScene = scene;
            }
            SceneData outer = buildingScene;
            buildingScene = scene;
            Engine.deferWake++;
            try
            {
                builders[name]();
            }
            finally
            {
                Engine.deferWake--;
                buildingScene = outer;
            }
            // Wakes what the builder made, wherever it ended up (also under DontDestroyOnLoad objects); already
            // awake components are skipped.
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentField == null && go.activeInHierarchy && !go.WakeDeferred)
                {
                    Engine.WakeHierarchy(go);
                }
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            pending.Clear();
            buildingScene = null;
            activeScene = new SceneData { name = "" };
        }
    }
}
