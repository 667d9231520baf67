/*
 * A text badge whose width follows its text: SetLabel sets the string and, one frame later,
 * resizes the badge to the label's width plus margin, also updating a LayoutElement if one is
 * attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ArtColoringBook.Core;

namespace ArtColoringBook.Utils
{

    /**
     * Label
     */
    public class Label : MonoBehaviour
    {
        public Text label;
        public Image premium;
        public int margin = 50;

        public void SetLabel(string txt)
        {
            label.text = txt;
            StartCoroutine(Updating());
        }

        public void SetPremium(bool prem)
        {
            premium.gameObject.SetActive(prem);
        }

        private IEnumerator Updating()
        {
            // Waits a frame so the label's rect reflects the new text before it is measured.
            yield return new WaitForEndOfFrame();

            UpdateSize();
        }

        public void UpdateSize()
        {
            LayoutElement le = GetComponent<LayoutElement>();

            RectTransform rtLabel = (RectTransform)label.transform;

            // Example: a 120-wide label with margin 50 gives 170.
            int width = (int) rtLabel.rect.width + margin;

            if (le != null)
            {
                le.preferredWidth = width;
            }

            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        }

        public Vector2 GetSize()
        {
            RectTransform rt = (RectTransform)transform;

            return rt.sizeDelta;
        }

    }
}
