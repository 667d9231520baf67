/*
 * Popup that holds a hashtag string and reports the outcome through one of two callbacks. Setup
 * stores the callbacks before the popup is used. The Add button passes the hashtag to the add
 * callback, and any other close calls the cancel callback. Both callbacks are cleared after either
 * path, so one Setup fires at most one of them.
 */
using UnityEngine;
using UnityEngine.UI;
using ArtColoringBook.Core;

namespace ArtColoringBook.Menu.Popups
{
    public class HashtagPopup : CPopup
    {
        public Button add;

        public string hashtag = string.Empty;

        public delegate void OnHastagAdd(string hashtag);
        public delegate void OnHastagCancel();
        protected OnHastagAdd addCallback;
        protected OnHastagCancel cancelCallback;

        public void Setup(OnHastagAdd AddCallback, OnHastagCancel CancelCallback = null)
        {
            addCallback = AddCallback;
            cancelCallback = CancelCallback;
        }

        protected override void Init ()
        {
            add.onClick.AddListener(handleAdd);
        }

        protected override void handleClose ()
        {
            base.handleClose();
            if (cancelCallback != null) cancelCallback();
            cancelCallback = null;
            addCallback    = null;
        }

        protected override void OnOpen ()
        {}

        protected void handleAdd()
        {
            // Clicks are ignored while Interactable is false.
            if (!Interactable) return;
            if (addCallback != null) addCallback(hashtag);
            // Both callbacks are cleared before Close, so if closing runs handleClose, the cancel
            // callback is not fired as well.
            cancelCallback = null;
            addCallback    = null;
            Close();
        }
    }
}
