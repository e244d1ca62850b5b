// Stand-in for UnityEngine's Transform and RectTransform (Unity engine): the object tree and plain-offset positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the object tree as parent links plus ordered child lists, with parentless transforms
    /// held in Engine.roots. SetParent moves a transform between these lists and reports to
    /// Engine.HierarchyChanged, and MoveTo hands a node's place to a replacement RectTransform.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        private Vector3 localPos;
        private Vector3 localEuler;
        private Vector3 scale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        // World position: the parent's world position plus the local one (no rotation or scale).
        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.position + localPos; }
            set { localPos = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localEulerAngles
        {
            get { return localEuler; }
            set { localEuler = value; }
        }

        public Vector3 eulerAngles
        {
            // Angles add up per axis with no wrapping, unlike Unity, which composes rotations and
            // reports 0 to 360: a local y of 350 under a parent at y 20 gives 370 here and 10 in
            // Unity.
            get { return parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler; }
            set { localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 up
        {
            // Always world up, unlike Unity's up, which turns with the transform's rotation.
            get { return Vector3.up; }
        }

        public void Translate(Vector3 translation)
        {
            // Moves in world space, whereas Unity's Translate(Vector3) moves along the transform's
            // own rotated axes.
            position = position + translation;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!ReferenceEquals(parent, null) && parent.destroyed)
            {
                parent = null;
            }
            if (destroyed || ReferenceEquals(parent, parentTransform))
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: a transform cannot become a child of itself or of its own children (" + name + ").");
                    return;
                }
            }
            Vector3 worldPos = position;
            Vector3 worldEuler = eulerAngles;
            bool wasActive = gameObject.activeInHierarchy;
            Siblings.Remove(this);
            parentTransform = parent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                eulerAngles = worldEuler;
            }
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        internal List<Transform> Siblings
        {
            get { return parentTransform != null ? parentTransform.children : Engine.roots; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                // Unity throws UnityException here rather than ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds (" + name + ", " + index + ").");
            }
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // foreach (Transform child in transform)
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // Takes over this transform's place in the tree (a GameObject given a RectTransform).
        internal void MoveTo(Transform other)
        {
            other.gameObject = gameObject;
            other.CopyLocalValues(this);
            other.parentTransform = parentTransform;
            List<Transform> siblings = Siblings;
            siblings[siblings.IndexOf(this)] = other;
            foreach (Transform child in children)
            {
                child.parentTransform = other;
                other.children.Add(child);
            }
            children.Clear();
            gameObject.components[gameObject.components.IndexOf(this)] = other;
            destroyed = true;
        }

        internal virtual void CopyLocalValues(Transform from)
        {
            localPos = from.localPos;
            localEuler = from.localEuler;
            scale = from.scale;
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 min = new Vector2(0.5f, 0.5f);
        private Vector2 max = new Vector2(0.5f, 0.5f);
        private Vector2 size = new Vector2(100f, 100f);
        private Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return min; }
            set { min = value; }
        }

        public Vector2 anchorMax
        {
            get { return max; }
            set { max = value; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 pivot
        {
            get { return pivotPoint; }
            set { pivotPoint = value; }
        }

        // The x and y of localPosition.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // sizeDelta plus the share of the parent's size that the anchors stretch over.
        public Rect rect
        {
            get
            {
                Vector2 full = size;
                RectTransform parentRect = parentTransform as RectTransform;
                if (parentRect != null)
                {
                    Vector2 parentSize = parentRect.rect.size;
                    full = new Vector2(full.x + (max.x - min.x) * parentSize.x, full.y + (max.y - min.y) * parentSize.y);
                }
                return new Rect(-pivotPoint.x * full.x, -pivotPoint.y * full.y, full.x, full.y);
            }
        }

        internal override void CopyLocalValues(Transform from)
        {
            base.CopyLocalValues(from);
            RectTransform r = from as RectTransform;
            if (r != null)
            {
                min = r.min;
                max = r.max;
                size = r.size;
                pivotPoint = r.pivotPoint;
            }
        }
    }
}
