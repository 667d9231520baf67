// Stand-in for the Unity engine: UI ScrollRect (a normalised scroll position that moves the content).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll view. The position is kept as normalizedPosition (0,0 = left/bottom, 1,1 =
    /// right/top); setting it moves content inside the viewport (or this rect) on each enabled axis
    /// where content is larger, then raises onValueChanged with the new position. There is no
    /// dragging or inertia: the player scrolls by setting the position.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        /// <summary>The scroll event type.</summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private Vector2 m_NormalizedPosition;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>The visible area; this object's rect when null.</summary>
        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The scroll position; setting it moves the content and raises onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                m_NormalizedPosition = value;
                MoveContent();
                onValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        /// <summary>
        /// Places content (a child of the view, positioned from the view's centre) so that, on each
        /// axis where it overflows, position 0 lines up its left/bottom edge with the view's and 1
        /// its right/top edge.
        /// </summary>
        private void MoveContent()
        {
            if (m_Content == null)
            {
                return;
            }
            RectTransform view = m_Viewport != null ? m_Viewport : (RectTransform)transform;
            Rect viewRect = view.rect;
            Rect contentRect = m_Content.rect;
            Vector2 position = m_Content.anchoredPosition;
            float hiddenX = contentRect.width - viewRect.width;
            if (m_Horizontal && hiddenX > 0)
            {
                position.x = -viewRect.width / 2 - m_NormalizedPosition.x * hiddenX - contentRect.xMin;
            }
            float hiddenY = contentRect.height - viewRect.height;
            if (m_Vertical && hiddenY > 0)
            {
                position.y = -viewRect.height / 2 - m_NormalizedPosition.y * hiddenY - contentRect.yMin;
            }
            m_Content.anchoredPosition = position;
        }
    }
}
