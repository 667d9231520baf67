using ArtColoringBook.Core;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu.Popups
{
    /// <summary>
    /// Base of the popups: Open shows the popup's object and Close hides it; subclasses hook in
    /// through Init, OnOpen, OnClose, Update and handleClose. The scene holds it hidden (inactive).
    /// </summary>
    public class CPopup : MonoBehaviour
    {
        public Button closeButton;

        protected bool opened = false;

        /// <summary>
        /// True while the popup is open, so its buttons ignore presses once it is closing.
        /// </summary>
        public bool Interactable
        {
            get { return opened; }
        }

        protected void Start()
        {
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(handleClose);
            }
            Init();
        }

        /// <summary>
        /// Runs once, at the popup's first start.
        /// </summary>
        protected virtual void Init()
        {
        }

        protected virtual void OnOpen()
        {
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// The close button was pressed.
        /// </summary>
        protected virtual void handleClose()
        {
            Close();
        }

        public void Open()
        {
            if (opened)
            {
                return;
            }
            opened = true;
            gameObject.SetActive(true);
            OnOpen();
            CEventCrier.Cry(this, CCryEvents.PopupOpen);
        }

        public void Close()
        {
            if (!opened)
            {
                return;
            }
            opened = false;
            OnClose();
            gameObject.SetActive(false);
            CEventCrier.Cry(this, CCryEvents.PopupClosed);
        }
    }
}
