/*
 * Runs a horizontal carousel of ad banners inside container. CreateAd adds elements and takes
 * their width from the first one. A coroutine advances current every slidingPeriod seconds in a
 * ping-pong pattern, and every move is a DOTween tween of the container's x to -current *
 * elementWidth. A press pauses auto-sliding, and the release picks a new index from the drag
 * before resuming.
 */
using ArtColoringBook.Core;
using ArtColoringBook.Menu;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Utils
{
    public class CTopAdController : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public RectTransform container;
        public float slidingPeriod = 5f;
        public float timeForSwipeSec = 0.5f;

        protected List<AdElement> adList;
        protected int current = 0;
        protected int direction = 1;
        protected bool dragging = false;
        protected bool isSliding = false;
        protected float elementWidth = -1f;
        protected Tweener tweener = null;
        /// <summary>
        /// Realtime of the last press, used to tell a quick swipe from a slow drag.
        /// </summary>
        protected float mouseDownTime = -1f;

        protected void Start()
        {
            adList = new List<AdElement>();
        }

        protected void OnMouseDown()
        {
            // Presses during a running tween are ignored, and because dragging stays false the
            // matching release is ignored too.
            if(tweener != null && tweener.IsPlaying())
            {
                return;
            }
            mouseDownTime = Time.realtimeSinceStartup;
            dragging = true;
            SetSliding(false);
        }

        protected void OnMouseUp()
        {
            if(!dragging)
            {
                return;
            }
            if(Time.realtimeSinceStartup - mouseDownTime <= timeForSwipeSec)
            {
                // This is the offset from the current slot in element widths. Example: with width
                // 600, current 1 and x at -700, the offset is 700/600 - 1 = 0.17, so a quick swipe
                // moves to 2.
                float dragPath = - container.anchoredPosition.x / elementWidth - current;
                if(dragPath < 0)
                {
                    current--;
                }
                if(dragPath > 0)
                {
                    current++;
                }
            }
            else
            {
                // A slow drag snaps to the nearest slot instead; for example, x at -1000 with
                // width 600 rounds to 2.
                current = Mathf.Abs(Mathf.RoundToInt(container.anchoredPosition.x / elementWidth));
            }
            // The index is clamped to the valid range; with no ads, current ends at 0.
            if (current >= adList.Count)
            {
                current = adList.Count - 1;
            }
            if (current < 0)
            {
                current = 0;
            }
            UpdatePosition();
            dragging = false;
            SetSliding(true);
        }

        protected void UpdatePosition()
        {
            tweener = container.DOAnchorPosX(GetPositionForIndex(current), 0.5f);
        }

        protected float GetPositionForIndex(int index)
        {
            return -index * elementWidth;
        }

        public void SetSliding(bool sliding)
        {
            // Repeated calls with the same state do nothing, which keeps a single Sliding
            // coroutine running.
            if(isSliding == sliding)
            {
                return;
            }
            isSliding = sliding;
            
            if(isSliding)
            {
                if(adList.Count > 1)
                {
                    // Started by name so the StopCoroutine by name below can end it.
                    StartCoroutine("Sliding");
                }
                else
                {
                    // Nothing slides yet, so a call once the ads exist starts it.
                    isSliding = false;
                }
            } 
            else
            {
                StopCoroutine("Sliding");
            }
        }

        protected IEnumerator Sliding()
        {
            while (true)
            {
                yield return new WaitForSeconds(slidingPeriod);

                if(isSliding)
                {
                    Slide();
                }
                
            }
        }

        protected void Slide()
        {
            if (tweener != null && tweener.IsPlaying())
            {
                return;
            }
            // Ping-pong: with three ads current goes 0, 1, 2, then reverses to 1, 0, then runs
            // forward again from 1.
            current += direction;

            if (current >= adList.Count)
            {
                direction = -1;
                current = adList.Count - 2;
            }
            if (current < 0)
            {
                direction = 1;
                current = 1;
            }

            UpdatePosition();
        }

        public void CreateAd(JSON.AdsResponse.Ads.Ad ad)
        {
            var adElement = Instantiate(CController.Instance.stock.topAdElement, container).GetComponent<AdElement>();
            if(adElement == null)
            {
                return;
            }

            RectTransform tr = (RectTransform)adElement.transform;
            tr.localScale = new Vector3(1f, 1f, 1f);
            tr.anchoredPosition3D = new Vector3(tr.anchoredPosition3D.x, tr.anchoredPosition3D.y, 0);
            adElement.SetAd(ad.id, ad.file, ad.url);
            adList.Add(adElement);

            StartCoroutine(adElement.LoadingAd());

            // Only the first created element sets elementWidth; until then it is -1.
            if (elementWidth < 0)
            {
                elementWidth = tr.rect.width;
            }
        }
    }
}
