using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Unity's layout system for one container, which the engine stand-in leaves out: every frame
    /// places the active children in a row (left to right from the left edge, after the
    /// HorizontalLayoutGroup's left padding and with its spacing) or a column (top down); with
    /// <see cref="fit"/> the container takes the length of its content (a ContentSizeFitter).
    /// </summary>
    public class StackLayout : MonoBehaviour
    {
        public bool vertical;
        public float spacing;
        public bool fit;

        protected void Update()
        {
            Arrange();
        }

        public void Arrange()
        {
            RectTransform rt = (RectTransform)transform;
            HorizontalLayoutGroup group = GetComponent<HorizontalLayoutGroup>();
            float pad = group != null ? group.padding.left : 0f;
            float gap = group != null ? group.spacing : spacing;

            float total = pad;
            int count = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                Vector2 size = ((RectTransform)child).sizeDelta;
                total += (count > 0 ? gap : 0f) + (vertical ? size.y : size.x);
                count++;
            }
            if (fit)
            {
                rt.sizeDelta = vertical ? new Vector2(rt.sizeDelta.x, total) : new Vector2(total, rt.sizeDelta.y);
            }

            float offset = pad;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                RectTransform c = (RectTransform)child;
                Vector2 p = c.anchoredPosition;
                if (vertical)
                {
                    p.y = rt.sizeDelta.y / 2f - offset - (1f - c.pivot.y) * c.sizeDelta.y;
                    offset += c.sizeDelta.y + gap;
                }
                else
                {
                    p.x = -rt.sizeDelta.x / 2f + offset + c.pivot.x * c.sizeDelta.x;
                    offset += c.sizeDelta.x + gap;
                }
                c.anchoredPosition = p;
            }
        }
    }
}
