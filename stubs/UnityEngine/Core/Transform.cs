// Stand-in for Unity's Transform and RectTransform: the parent/child hierarchy and plain positional state
// (no layout math; world values equal local ones).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        private Transform parentTransform;

        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value, true); }
        }

        public Transform root
        {
            get { return this.parentTransform == null ? this : this.parentTransform.root; }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return this.localPosition; }
            set { this.localPosition = value; }
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Quaternion rotation
        {
            get { return this.localRotation; }
            set { this.localRotation = value; }
        }

        public Vector3 localEulerAngles { get; set; }

        public Vector3 eulerAngles
        {
            get { return this.localEulerAngles; }
            set { this.localEulerAngles = value; }
        }

        public void SetParent(Transform newParent)
        {
            this.SetParent(newParent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored here; Unity would change the local values so that the
        /// world position, rotation and scale stay the same.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (this.parentTransform == newParent)
            {
                return;
            }

            bool was = this.gameObject.activeInHierarchy;
            this.parentTransform?.children.Remove(this);
            this.parentTransform = newParent;
            newParent?.children.Add(this);
            Runtime.HierarchyActivationChanged(this.gameObject, was);
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public Transform Find(string childName)
        {
            // Only the names of direct children are matched here, unlike Unity, where a name
            // containing '/' is followed as a path down the hierarchy.
            return this.children.FirstOrDefault(c => c.name == childName);
        }

        public int GetSiblingIndex()
        {
            // A root transform always reports 0 here, and SetSiblingIndex does nothing for it,
            // while Unity orders roots among the scene's root objects.
            return this.parentTransform == null ? 0 : this.parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (this.parentTransform != null)
            {
                List<Transform> siblings = this.parentTransform.children;
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            this.SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            this.SetSiblingIndex(int.MaxValue);
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == other)
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return this.children.ToList().GetEnumerator();
        }

        internal static void CopyState(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            to.localEulerAngles = from.localEulerAngles;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.sizeDelta = a.sizeDelta;
                b.anchoredPosition = a.anchoredPosition;
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.pivot = a.pivot;
                b.offsetMin = a.offsetMin;
                b.offsetMax = a.offsetMax;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get; set; }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }

        public Rect rect
        {
            get
            {
                // Built from sizeDelta and pivot alone, so stretched anchors add nothing from the
                // parent's size, unlike Unity; for example, sizeDelta (100, 50) with pivot (0.5,
                // 0.5) gives x -50, y -25, width 100 and height 50.
                return new Rect(-this.pivot.x * this.sizeDelta.x, -this.pivot.y * this.sizeDelta.y, this.sizeDelta.x, this.sizeDelta.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            this.sizeDelta = axis == Axis.Horizontal ? new Vector2(size, this.sizeDelta.y) : new Vector2(this.sizeDelta.x, size);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = this.rect;
            Vector3 p = this.position;
            fourCornersArray[0] = new Vector3(p.x + r.xMin, p.y + r.yMin, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.xMin, p.y + r.yMax, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.xMax, p.y + r.yMax, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.xMax, p.y + r.yMin, p.z);
        }
    }
}
