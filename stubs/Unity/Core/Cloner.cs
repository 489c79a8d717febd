// Stand-in for Unity (Instantiate): clones a GameObject hierarchy the way Unity's serializer would.
//
// Field rule, applied to every component through its type chain (game classes, this engine core and the other
// stand-in components alike — UI, TMP, Audio, SpriteRenderer clone by the same rule because their state is in
// ordinary fields):
//   - classes of the game: public or [SerializeField] instance fields; stand-in (UnityEngine assembly) classes:
//     all instance fields; never static, readonly, const or [NonSerialized] ones (engine bookkeeping is [NonSerialized]);
//   - values copied: primitives, enums, strings, structs (by value), UnityEngine.Object references (redirected to the
//     clone when they point inside the original hierarchy), arrays and List<T> of those (new collection, elements
//     remapped), [Serializable] classes of the game/stand-in (deep-copied by the same rule); in stand-in classes also
//     delegates (shared as they are, e.g. Button.onClick). Anything else (Dictionary, interfaces, object, ...) keeps
//     the value the new instance's field initializer gave it.
// The clone is named "<name>(Clone)", goes into the active scene (or under the parent) and wakes if active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            Engine.deferWake++;
            GameObject root;
            try
            {
                root = CloneObject(source, map, pairs);
                root.objectName = source.objectName + "(Clone)";
                foreach ((Component from, Component to) in pairs)
                {
                    CopyFields(from, to, map, 0);
                }
                if (parent != null)
                {
                    root.scene = null;
                    root.transform.parentField = parent;
                    parent.children.Add(root.transform);
                }
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            finally
            {
                Engine.deferWake--;
            }
            if (root.activeInHierarchy && !root.WakeDeferred)
            {
                Engine.WakeHierarchy(root);
            }
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(source.objectName, source.transform.GetType());
            clone.activeSelfField = source.activeSelfField;
            clone.tagField = source.tagField;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? clone.transform : Engine.CreateComponent(clone, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneObject(child.gameObject, map, pairs);
                childClone.scene = null;
                childClone.transform.parentField = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        static bool IsFramework(Type t) => t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System");

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!standIn && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (TryCopy(f.FieldType, f.GetValue(from), standIn, map, depth, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        static bool TryCopy(Type type, object value, bool standIn, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (type.IsValueType || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value != null && map.TryGetValue((Object)value, out Object mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return standIn;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type element = type.GetElementType();
                if (!IsCopyableElement(element))
                {
                    return false;
                }
                if (value == null)
                {
                    return true;
                }
                Array source = (Array)value;
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    TryCopy(element, source.GetValue(i), standIn, map, depth + 1, out object item);
                    array.SetValue(item, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (!IsCopyableElement(element))
                {
                    return false;
                }
                if (value == null)
                {
                    return true;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    TryCopy(element, item, standIn, map, depth + 1, out object itemCopy);
                    list.Add(itemCopy);
                }
                copy = list;
                return true;
            }
            if (IsSerializableClass(type))
            {
                if (value == null)
                {
                    return true;
                }
                if (depth >= MaxDepth)
                {
                    copy = null;
                    return true;
                }
                Type runtime = value.GetType();
                object instance = runtime.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(runtime, true)
                    : RuntimeHelpers.GetUninitializedObject(runtime);
                CopyFields(value, instance, map, depth + 1);
                copy = instance;
                return true;
            }
            return false;
        }

        static bool IsSerializableClass(Type type) => type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(type);

        static bool IsCopyableElement(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }
    }
}
