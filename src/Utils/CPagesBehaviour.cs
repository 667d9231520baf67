/*
 * Builds a row of page indicators for a horizontal ScrollRect and keeps one highlighted to match
 * the scroll position. BuildPages clears and recreates the indicators, each holding the normalized
 * x position it jumps to. Clicking one animates the scroll there, while manual scrolling maps the
 * position back to an index. _activePage is the single highlighted item, and the scroll listener
 * is detached during animated jumps so the two paths don't fight.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ArtColoringBook.Utils
{

    /**
     * CPagesBehaviour
     */
    public class CPagesBehaviour : MonoBehaviour
    {

        public ScrollRect Scroll;
        public RectTransform ScrollContainer;
        public RectTransform PagesContainer;
        public CPageItem PageItemSample;
        public List<CPageItem> PageItems;

        private int SLOT_PER_PAGE = 1;

        public void Awake()
        {
            Scroll.onValueChanged.AddListener(OnScrollValueChange);
            // Example: a 1430-wide viewport gives ceil(2) - 1 = 1, so content with one child or
            // fewer gets no indicators.
            SLOT_PER_PAGE = (int)Mathf.Ceil((Scroll.transform as RectTransform).rect.width / 715f) - 1;
        }

        public void BuildPages()
        {
            StartCoroutine(BuildCoroutine());
        }

        public IEnumerator BuildCoroutine()
        {
            // Waits to the end of the frame so the rect widths read below come from the current
            // layout.
            yield return new WaitForEndOfFrame();

            ClearPages();

            if (ScrollContainer.childCount <= SLOT_PER_PAGE)
            {
                yield break;
            }

            float scrollWidth = (Scroll.transform as RectTransform).rect.width;
            float contentWidth = (ScrollContainer.transform as RectTransform).rect.width;

            // This is each page step as a fraction of the scrollable range. Example: viewport 1000
            // and content 3000 give 0.5, so pagesCount is 2 and three items are made at 0, 0.5 and
            // 1; the clamp keeps any overshoot at 1.
            float ratioPerPage = scrollWidth / (contentWidth - scrollWidth);

            int pagesCount = Mathf.CeilToInt(1 / ratioPerPage);

            float widthIterator = 0;

            for (int i = 0; i < pagesCount + 1; i++)
            {
                float scrollValue = Mathf.Clamp(widthIterator, 0, 1);

                CPageItem pageItem = Instantiate(PageItemSample);
                pageItem.transform.SetParent(PagesContainer, false);
                pageItem.OnClickCallback += OnPageClick;
                pageItem.ScrollValue = scrollValue;
                PageItems.Add(pageItem);

                widthIterator += ratioPerPage;
            }

            Scroll.normalizedPosition = Vector2.zero;
            SwitchPages(PageItems.FirstOrDefault());

        }

        public void ClearPages()
        {

            foreach (CPageItem item in PageItems)
            {
                Destroy(item.gameObject);
            }

            PageItems.Clear();
        }

        CPageItem _activePage;

        public void OnPageClick(CPageItem item)
        {
            Vector2 newPos = new Vector2(item.ScrollValue, Scroll.normalizedPosition.y);
            StopAllCoroutines();
            StartCoroutine(LerpScrollPosition(newPos));

            CheckPageIndex(item);
        }

        public void OnScrollValueChange(Vector2 value)
        {
            if (PageItems.Count > 0)
            {
                float scrollPos = Scroll.normalizedPosition.x;
                // Items are spaced evenly over 0..1, so with three items the step is 0.5 and
                // position 0.6 floors to index 1; the clamp keeps position 1 on the last item.
                float pageItemStep = 1f / (PageItems.Count - 1);

                int pageIndex = (int)Mathf.Floor(scrollPos / pageItemStep);
                pageIndex = Mathf.Clamp(pageIndex, 0, PageItems.Count - 1);

                CheckPageIndex(PageItems[pageIndex]);
            }
            
        }

        public IEnumerator LerpScrollPosition(Vector2 newPos)
        {

            float timer = 0f;

            // The listener is detached while animating so intermediate positions don't re-pick the
            // page, and it is re-added once the target is reached.
            Scroll.onValueChanged.RemoveListener(OnScrollValueChange);

            Vector2 oldPos = Scroll.normalizedPosition;

            do
            {
                // Lerp clamps t at 1, so after about a quarter second of frame time the position
                // lands on the target and the loop ends.
                timer += Time.deltaTime * 4f;
                Scroll.normalizedPosition = Vector2.Lerp(oldPos, newPos, timer);

                yield return new WaitForEndOfFrame();
            } while (Vector3.Distance(Scroll.normalizedPosition, newPos) > 0.001f);

            Scroll.onValueChanged.AddListener(OnScrollValueChange);
        }

        public void CheckPageIndex(CPageItem item)
        {
            if(item != _activePage)
            {
                SwitchPages(item);
            }
        }

        private void SwitchPages(CPageItem activeItem)
        {
            foreach(CPageItem page in PageItems)
            {
                page.DisableGlow();
            }

            _activePage = activeItem;
            _activePage.EnableGlow();
        }

    }
}
