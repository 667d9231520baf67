// Stand-in for the Unity engine: UI Selectable and Button (clicked through Click()).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI control that can be made non-interactable; its target graphic is kept.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>The graphic showing the control state (set by the scene; may be null).</summary>
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>The target graphic as an Image, else the Image on the same GameObject.</summary>
        public Image image
        {
            get
            {
                Image target = m_TargetGraphic != null ? m_TargetGraphic as Image : null;
                return target != null ? target : GetComponent<Image>();
            }
            set { m_TargetGraphic = value; }
        }

        /// <summary>interactable, and no enabled CanvasGroup above says otherwise (as in Unity).</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(this, g => g.interactable);
        }
    }

    /// <summary>A button: onClick runs when it is clicked while active and interactable.</summary>
    public class Button : Selectable
    {
        /// <summary>The click event type.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Stand-in hook (what a tap on the button does in Unity): when the button is active and
        /// interactable, invokes onClick and returns true; otherwise does nothing and returns false.
        /// </summary>
        public bool Click()
        {
            if (!IsActive() || !IsInteractable())
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }
}
