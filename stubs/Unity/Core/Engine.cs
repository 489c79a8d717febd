// Stand-in for Unity (the player loop's bookkeeping): object registry, Awake/OnEnable/Start/OnDisable/OnDestroy,
// deferred Destroy, Find*, and the frame itself (driven by StandIn.Frame).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>Live GameObjects (prefab assets included) and components, in creation order (the update order).</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        /// <summary>&gt;0 while a scene builder runs or a clone is assembled: Awake/OnEnable wait.</summary>
        internal static int deferWake;
        internal static bool inFrame;

        internal static SceneData SceneForNewObjects() => SceneManager.buildingScene ?? SceneManager.activeScene;

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = go;
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        /// <summary>Awake (once) and, for an enabled Behaviour, OnEnable; queues Start.</summary>
        internal static void Wake(Component c)
        {
            if (!c.awakened)
            {
                c.awakened = true;
                Messages.Send(c, "Awake");
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                Messages.Send(b, "OnEnable");
                if (!b.started && !b.startQueued && !b.destroyed)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Messages.Send(b, "OnDisable");
            }
        }

        /// <summary>Wakes every component of an active hierarchy: parents before children, components in add order.</summary>
        internal static void WakeHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.destroyed && go.activeInHierarchy)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    WakeHierarchy(child.gameObject);
                }
            }
        }

        /// <summary>OnDisable for the hierarchy and its coroutines stop (SetActive(false) semantics).</summary>
        static void SleepHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    SleepHierarchy(child.gameObject);
                }
            }
        }

        /// <summary>Applies a change of activeInHierarchy (after SetActive or SetParent).</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive && !go.WakeDeferred)
            {
                WakeHierarchy(go);
            }
            else if (!now && wasActive)
            {
                SleepHierarchy(go);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!obj || obj.destroyQueued)
            {
                return;
            }
            if (inFrame)
            {
                obj.destroyQueued = true;
                destroyQueue.Add(obj);
            }
            else
            {
                // Outside a frame, this stub destroys the object at once. Unity's Destroy always
                // waits until after the current update loop.
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            // A Transform passed here matches neither branch and is left alone with no message.
            // Unity refuses to destroy a Transform and logs an error instead.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    SleepHierarchy(go);
                }
                DestroyHierarchy(go);
                if (go.transform.parentField != null)
                {
                    go.transform.parentField.children.Remove(go.transform);
                }
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.awakened)
                {
                    Messages.Send(c, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.awakened && !c.destroyed)
                {
                    Messages.Send(c, "OnDestroy");
                }
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }
        }

        internal static void FlushDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        /// <summary>Objects in scenes (not prefab assets), active ones only unless includeInactive; creation order.</summary>
        internal static List<T> Find<T>(bool includeInactive, bool firstOnly) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && (includeInactive ? !InPrefab(c.gameObject) : c.gameObject.activeInHierarchy))
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        break;
                    }
                }
            }
            return found;
        }

        internal static bool InPrefab(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentField)
            {
                if (t.gameObject.isPrefab)
                {
                    return true;
                }
            }
            return false;
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Behaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Behaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (!mb.destroyed && !mb.started && mb.enableCalled)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start");
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && b.started && !b.destroyed && b.enableCalled)
                {
                    Messages.Send(b, message);
                }
            }
        }

        internal static void Frame(float step)
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledTimeD += step;
            Time.deltaTimeField = step * Time.timeScale;
            Time.timeD += Time.deltaTimeField;
            RunStarts();
            // This stub runs as many catch-up fixed steps as the frame's time allows, while Unity
            // limits that time with Time.maximumDeltaTime.
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            Coroutines.ResumeAll();
            Animator.AdvanceAll(Time.deltaTimeField);
            Broadcast("LateUpdate");
            while (destroyQueue.Count > 0 || SceneManager.HasPending)
            {
                FlushDestroyQueue();
                SceneManager.RunPending();
            }
            inFrame = false;
        }

        /// <summary>Destroys everything (prefabs too) without messages; used by StandIn.Reset.</summary>
        internal static void Clear()
        {
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            components.Clear();
            objects.Clear();
            destroyQueue.Clear();
            startQueue.Clear();
            deferWake = 0;
            inFrame = false;
        }
    }
}
