// Stand-in for Unity (GameObject): components, tag, active state, scene membership, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal string tagField = "Untagged";
        /// <summary>Scene of a root object (children follow their root); null for prefab assets.</summary>
        internal SceneData scene;
        internal bool isPrefab;
        Transform transformField;

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            objectName = name;
            scene = Engine.SceneForNewObjects();
            Engine.objects.Add(this);
            transformField = (Transform)Engine.CreateComponent(this, transformType);
        }

        public Transform transform => transformField;

        public string tag
        {
            get => tagField;
            set => tagField = value;
        }

        public bool activeSelf => activeSelfField;

        /// <summary>False for anything under a prefab asset.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parentField)
                {
                    if (!t.gameObject.activeSelfField || t.gameObject.isPrefab)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>True while Awake/OnEnable must wait: inside a scene builder, a clone being built, or under a prefab.</summary>
        internal bool WakeDeferred => Engine.deferWake > 0 || Engine.InPrefab(this);

        internal GameObject Root
        {
            get
            {
                Transform t = transformField;
                while (t.parentField != null)
                {
                    t = t.parentField;
                }
                return t.gameObject;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfField = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public bool CompareTag(string tag) => tagField == tag;

        /// <summary>Adds a component; on an active object outside a scene build or prefab it wakes at once (Awake, OnEnable).
        /// Adding a RectTransform replaces the plain Transform, as in Unity.</summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                Transform old = transformField;
                transformField = (Transform)Engine.CreateComponent(this, typeof(T));
                transformField.CopyFrom(old);
                components.Remove(transformField);
                components[components.IndexOf(old)] = transformField;
                Engine.components.Remove(old);
                old.destroyed = true;
                return (T)(Component)transformField;
            }
            T c = (T)Engine.CreateComponent(this, typeof(T));
            if (activeInHierarchy && !WakeDeferred)
            {
                Engine.Wake(c);
            }
            return c;
        }

        /// <summary>Calls the named method (private included, most-derived first) on every MonoBehaviour of this object,
        /// with <paramref name="arg"/> when the method takes one parameter. Nothing happens on an inactive object.</summary>
        public void SendMessage(string method, object arg = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    Messages.Send(c, method, arg);
                }
            }
        }
    }
}
