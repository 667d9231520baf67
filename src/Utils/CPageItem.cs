/*
 * A page indicator that shows or hides its Image as a glow and reports clicks through
 * OnClickCallback; its owner sets ScrollValue, the normalized x position to scroll to when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ArtColoringBook.Utils
{
    /**
     * CPageItem
     */
    public class CPageItem : MonoBehaviour
    {

        public Image Image;
        public Button Button;
        public float ScrollValue;
        public Action<CPageItem> OnClickCallback;

        public void Awake()
        {
            Button.onClick.AddListener(OnPageClick);
        }

        public void EnableGlow()
        {
            Image.enabled = true;
        }

        public void DisableGlow()
        {
            Image.enabled = false;
        }

        public void OnPageClick()
        {
            // With no subscriber a click does nothing.
            if (OnClickCallback != null)
                OnClickCallback(this);
        }

    }

}
