// Stand-in for the Unity engine: Transform, RectTransform and RectTransformUtility (the UI geometry).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The place of a GameObject in the hierarchy, and its scale.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        /// <summary>The parent; setting it keeps the screen position (SetParent(value, true)).</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves this object under <paramref name="parent"/> (null: the scene root) as its last child.
        /// With <paramref name="worldPositionStays"/> the screen position and size are kept, else the
        /// local values.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Runtime.Reparent(this, parent, worldPositionStays);
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_Children).GetEnumerator();
        }
    }

    /// <summary>
    /// The UI rectangle of an object. The simple model: anchors and pivot of the parent ignored, the
    /// object's pivot sits at the parent's centre plus anchoredPosition; rect is sizeDelta placed on
    /// the pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector3 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = new Vector3(value.x, value.y, m_AnchoredPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>The local rectangle: size sizeDelta, placed so that the pivot is at (0, 0).</summary>
        public Rect rect
        {
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }

    /// <summary>Screen-point helpers, the inverse of Runtime.ScreenRect (the camera is ignored).</summary>
    public static class RectTransformUtility
    {
        /// <summary>The point in the rect's local space (origin at its pivot, unscaled units).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 pivot = Runtime.PivotScreenPoint(rect);
            float scale = Runtime.ScreenScale(rect);
            localPoint = scale != 0f ? (screenPoint - pivot) / scale : Vector2.zero;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return Runtime.ScreenRect(rect).Contains(screenPoint);
        }
    }
}
