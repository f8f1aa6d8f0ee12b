// Stand-in for UnityEngine (Unity engine core): Transform hierarchy and RectTransform layout values.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Place, rotation and scale of a GameObject, and its parent and children.</summary>
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves the transform under parent (null: to its scene's roots), keeping its world place if worldPositionStays.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!parent)
            {
                parent = null;
            }
            if (parent == m_Parent)
            {
                return;
            }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneData scene = go.Root.m_Scene;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            go.m_Scene?.Roots.Remove(go);
            go.m_Scene = null;
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
            else
            {
                SceneManager.AddRoot(go, scene ?? SceneManager.ActiveData);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = parent != null ? Div(worldScale, parent.lossyScale) : worldScale;
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive && !nowActive)
            {
                Engine.Deactivate(go);
            }
            else if (!wasActive && nowActive)
            {
                Engine.Activate(go);
            }
        }

        private static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>The child at the index; on a placeholder, missing children up to the index are made empty.</summary>
        public Transform GetChild(int index)
        {
            // On an object marked as a placeholder that is not destroyed, an index past the end
            // makes empty children named "Child" plus their index up to that index, so GetChild(2)
            // on a childless placeholder makes Child0, Child1 and Child2. Unity instead throws for
            // any out-of-range index. Elsewhere the list indexer here throws
            // ArgumentOutOfRangeException.
            while (index >= m_Children.Count && index >= 0 && m_GameObject.m_IsPlaceholder && !m_Destroyed)
            {
                GameObject.CreatePlaceholderChild("Child" + m_Children.Count, this);
            }
            return m_Children[index];
        }

        public int GetSiblingIndex()
        {
            return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Math.Max(0, m_GameObject.m_Scene?.Roots.IndexOf(m_GameObject) ?? 0);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object (no parent) is left where it is in this stub, unlike Unity, which
            // reorders root objects among the scene's roots.
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
            }
        }

        /// <summary>The child at the path ("A/B"), inactive ones too; on a placeholder a missing path is made as empty children.</summary>
        public Transform Find(string n)
        {
            return FindRaw(n, true);
        }

        internal Transform FindRaw(string path, bool makeOnPlaceholder)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.m_Name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    if (!makeOnPlaceholder || !current.m_GameObject.m_IsPlaceholder || current.m_Destroyed)
                    {
                        return null;
                    }
                    next = GameObject.CreatePlaceholderChild(part, current).m_Transform;
                }
                current = next;
            }
            return current;
        }

        /// <summary>Takes over another transform's local values (Instantiate).</summary>
        internal virtual void CopyPlace(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(GetLocalPosition()) : GetLocalPosition(); }
            set { SetLocalPosition(m_Parent != null ? m_Parent.InverseTransformPoint(value) : value); }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>World scale: the product of the local scales up the hierarchy.</summary>
        public Vector3 lossyScale
        {
            get { return m_Parent != null ? Mul(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        /// <summary>A local point of this transform in world space.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = GetLocalPosition() + m_LocalRotation * Mul(m_LocalScale, point);
            return m_Parent != null ? m_Parent.TransformPoint(p) : p;
        }

        /// <summary>A world point in this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (m_Parent != null ? m_Parent.InverseTransformPoint(point) : point) - GetLocalPosition();
            return Div(Quaternion.Inverse(m_LocalRotation) * p, m_LocalScale);
        }

        /// <summary>Moves along the transform's own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        /// <summary>Turns the forward axis toward the point, world up kept up.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 forward = worldPosition - position;
            if (forward.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }
    }

    /// <summary>UI layout rectangle: anchors, pivot, size and anchored position, related to localPosition as in Unity (no layout beyond that).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, m_LocalPosition.z); }
            set
            {
                anchoredPosition = value;
                m_LocalPosition.z = value.z;
            }
        }

        /// <summary>Lower left corner relative to the anchors.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Scale(offset, Vector2.one - pivot);
            }
        }

        /// <summary>Upper right corner relative to the anchors.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Scale(offset, pivot);
            }
        }

        private static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        /// <summary>Size: the parent's size between the anchors plus sizeDelta.</summary>
        private Vector2 Size
        {
            get { return Scale(m_Parent is RectTransform p ? p.Size : Vector2.zero, anchorMax - anchorMin) + sizeDelta; }
        }

        /// <summary>The rectangle in local space, its origin at the pivot.</summary>
        public Rect rect
        {
            get { return new Rect(-Scale(pivot, Size), Size); }
        }

        /// <summary>Where the anchors put the pivot in the parent's local space (zero under a plain Transform).</summary>
        private Vector2 AnchorReference
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                return p == null ? Vector2.zero : Scale(p.Size, anchorMin + Scale(anchorMax - anchorMin, pivot) - p.pivot);
            }
        }

        internal override void CopyPlace(Transform source)
        {
            base.CopyPlace(source);
            if (source is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
                anchoredPosition = r.anchoredPosition;
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = AnchorReference + anchoredPosition;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            anchoredPosition = (Vector2)value - AnchorReference;
            m_LocalPosition.z = value.z;
        }

        /// <summary>The rectangle's corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}
