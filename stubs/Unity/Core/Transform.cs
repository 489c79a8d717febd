// Stand-in for Unity (Transform, RectTransform): hierarchy with local position/rotation/scale; RectTransform keeps
// anchoredPosition as the local x/y (anchors at the parent's pivot); sizeDelta is zero (nothing sets it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition
        {
            get => localPositionField;
            set => localPositionField = value;
        }

        public Vector3 localScale
        {
            get => localScaleField;
            set => localScaleField = value;
        }

        public Vector3 position
        {
            get => parentField != null ? parentField.TransformPoint(localPositionField) : localPositionField;
            set => localPositionField = parentField != null ? parentField.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentField != null ? parentField.rotation * localRotationField : localRotationField;
            set => localRotationField = parentField != null ? parentField.rotation.inverse * value : value;
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Transform parent
        {
            get => parentField;
            set => SetParent(value);
        }

        /// <summary>
        /// lossyScale and TransformPoint are internal here, not public as in Unity. lossyScale
        /// multiplies the local scales component by component and ignores the parents' rotations,
        /// so it can differ from Unity under a rotated parent with non-uniform scale.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScaleField;
                for (Transform t = parentField; t != null; t = t.parentField)
                {
                    s = new Vector3(s.x * t.localScaleField.x, s.y * t.localScaleField.y, s.z * t.localScaleField.z);
                }
                return s;
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = localScaleField;
            Vector3 q = localPositionField + localRotationField * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
            return parentField != null ? parentField.TransformPoint(q) : q;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentField != null ? parentField.InverseTransformPoint(position) : position;
            Vector3 q = localRotationField.inverse * (p - localPositionField);
            Vector3 s = localScaleField;
            return new Vector3(Div(q.x, s.x), Div(q.y, s.y), Div(q.z, s.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves under <paramref name="parent"/> (null: to the root of its scene); keeps the world position,
        /// rotation and scale when <paramref name="worldPositionStays"/>. Activation changes are applied (OnEnable/OnDisable).</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentField)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentField == null)
            {
                gameObject.scene = null;
            }
            else
            {
                parentField.children.Remove(this);
                if (parent == null)
                {
                    gameObject.scene = gameObject.Root.scene;
                }
            }
            parentField = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(gameObject, was);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity reorders root objects within
            // their scene.
            if (parentField == null)
            {
                return;
            }
            parentField.children.Remove(this);
            parentField.children.Insert(Math.Clamp(index, 0, parentField.children.Count), this);
        }

        /// <summary>Takes over another transform's place (when AddComponent&lt;RectTransform&gt; replaces the Transform).</summary>
        internal void CopyFrom(Transform old)
        {
            localPositionField = old.localPositionField;
            localRotationField = old.localRotationField;
            localScaleField = old.localScaleField;
            parentField = old.parentField;
            if (parentField != null)
            {
                parentField.children[parentField.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentField = this;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta => Vector2.zero;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
