// Stand-in for Unity (host-facing extras): lets the host do the engine's part — run frames, make prefab assets, reset.
using System;
using System.IO;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float step = 0.02f;
        /// <summary>Set by Application.Quit().</summary>
        public static bool quitRequested;
        /// <summary>Application.persistentDataPath (PlayerPrefs file prefs.txt lives here). Default: ./userdata, created on demand.</summary>
        public static string persistentDataPath = DefaultDataFolder();
        /// <summary>Application.dataPath. Default: ./userdata.</summary>
        public static string dataPath = DefaultDataFolder();

        /// <summary>Other stand-in parts with caches (e.g. PlayerPrefs) subscribe here, e.g. from their static constructor.</summary>
        internal static event Action Resetting;

        static string DefaultDataFolder() => Path.Combine(Directory.GetCurrentDirectory(), "userdata");

        /// <summary>Runs one frame: pending Start calls -> fixed steps (FixedUpdate, bodies, trigger/collision messages) ->
        /// Update -> coroutines -> animators -> LateUpdate -> deferred Destroy -> pending scene loads.</summary>
        public static void Frame()
        {
            Engine.Frame(step);
        }

        /// <summary>Runs frames until <paramref name="s"/> seconds of unscaled simulated time have passed.</summary>
        public static void RunSeconds(float s)
        {
            double end = Time.unscaledTimeD + s;
            while (Time.unscaledTimeD < end - 1e-6)
            {
                Frame();
            }
        }

        /// <summary>A prefab asset root: never awakened or updated, not found by Find*, in no scene. Build its children and
        /// components under it (parent children first, then add components), then Instantiate it.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefab = true;
            go.scene = null;
            return go;
        }

        /// <summary>Destroys everything without messages, forgets scenes and the PlayerPrefs cache, resets time, timeScale,
        /// Random's seed, quitRequested and step; then raises Resetting for the other stand-in parts.</summary>
        public static void Reset()
        {
            Engine.Clear();
            Coroutines.Clear();
            Physics2D.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Random.rng = new System.Random(12345);
            PlayerPrefs.ClearCache();
            quitRequested = false;
            step = 0.02f;
            Resetting?.Invoke();
        }
    }
}
