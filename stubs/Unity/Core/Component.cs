// Stand-in for Unity (Component, Behaviour, MonoBehaviour): component lookup, enabled state, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;
        [NonSerialized] internal bool awakened;
        [NonSerialized] internal bool enableCalled;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;

        public GameObject gameObject => gameObjectField;

        public Transform transform => gameObjectField.transform;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();

        public bool CompareTag(string tag) => gameObjectField.CompareTag(tag);

        /// <summary>Depth-first, this object first; only active objects.</summary>
        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, false, true, found);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, false, found);
            return found.ToArray();
        }

        /// <summary>This object, then its parents; only active objects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentField)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        static bool Collect<T>(Transform t, bool includeInactive, bool firstOnly, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (c is T x)
                {
                    found.Add(x);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in t.children)
            {
                if (Collect(child, includeInactive, firstOnly, found))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        /// <summary>Enabling on an active object calls OnEnable (and Start before the next Update); disabling calls OnDisable.
        /// Coroutines keep running.</summary>
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                if (gameObject.activeInHierarchy && !gameObject.WakeDeferred)
                {
                    if (value)
                    {
                        Engine.Wake(this);
                    }
                    else
                    {
                        Engine.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now, then resumes it once per frame after Update.
        /// Stops when this object is destroyed or deactivated (not when the behaviour is disabled).</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                // Unity reports this through its own console error log, while this stub writes the
                // message to the process's standard error stream.
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + gameObject.objectName + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}
