using UnityEngine;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// One row of a category page: a fixed set of cells, each holding one preview.
    /// </summary>
    public class MenuElement : MonoBehaviour
    {
        public RectTransform[] cells = new RectTransform[0];

        protected int used = 0;

        /// <summary>
        /// True once every cell holds an item.
        /// </summary>
        public bool Closed
        {
            get { return used >= cells.Length; }
        }

        /// <summary>
        /// Puts the item in the next free cell, centred and sized to it; ignored when the row is
        /// full.
        /// </summary>
        public void Add(RectTransform item)
        {
            if (Closed)
            {
                return;
            }

            RectTransform cell = cells[used];
            item.SetParent(cell, false);
            item.localScale = new Vector3(1, 1, 1);
            item.anchoredPosition = Vector2.zero;
            item.sizeDelta = cell.sizeDelta;
            used++;
        }
    }
}
