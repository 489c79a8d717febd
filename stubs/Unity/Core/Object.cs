// Stand-in for Unity (UnityEngine.Object): names, Unity-style null semantics for destroyed objects, Instantiate, Destroy, Find*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string objectName;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;

        /// <summary>Clones the GameObject hierarchy of <paramref name="original"/> (see Cloner) and wakes it.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, position, rotation, parent);
        }

        /// <summary>Deferred to the end of the frame, as in Unity (immediate when called outside StandIn.Frame).</summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // This moves the root of any object passed in, so a child makes its whole hierarchy
            // persist. Unity instead only logs a warning and does nothing for an object that is
            // not a root.
            go.Root.scene = SceneManagement.SceneManager.dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = Engine.Find<T>(includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Find<T>(false, false).ToArray();
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            if (x is null || y is null)
            {
                return IsNull(x) && IsNull(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => (IsNull(this) ? "null" : this is Component c ? c.gameObject.objectName : objectName) + " (" + GetType().FullName + ")";
    }
}
