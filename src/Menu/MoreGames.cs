using System.Collections;
using System.Collections.Generic;
using ArtColoringBook.Core;
using ArtColoringBook.JSON;
using ArtColoringBook.Utils;
using UnityEngine;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// The "More games" page: the server's ads as tiles with page dots, and the native ad while
    /// the page is shown.
    /// </summary>
    public class MoreGames : MonoBehaviour
    {
        public RectTransform container;
        public CPagesBehaviour pages;

        protected List<AdElement> elements = new List<AdElement>();

        public void OnActive()
        {
            StartCoroutine(Loading());
            if (AdsManager.Instance != null)
            {
                AdsManager.Instance.ShowNativeAds();
            }
        }

        /// <summary>
        /// Stops the loading; tiles already made stay, and their missing images load next time.
        /// </summary>
        public void OnInactive()
        {
            StopAllCoroutines();
            if (AdsManager.Instance != null)
            {
                AdsManager.Instance.HideNativeAds();
            }
        }

        /// <summary>
        /// Makes the tiles once, from the ads the server already answered or a new request (run on
        /// the server so leaving the page cannot cut it off), then loads the images not loaded.
        /// </summary>
        protected IEnumerator Loading()
        {
            if (elements.Count == 0)
            {
                ServerBehavoir server = CController.Instance.server;
                AdsResponse response = server.RetrieveAdsResponse();
                if (response == null)
                {
                    yield return server.StartCoroutine(server.RequestingAds());
                    response = server.RetrieveAdsResponse();
                }
                if (response != null && response.ads != null)
                {
                    foreach (AdsResponse.Ads.Ad ad in response.ads)
                    {
                        CreateElement(ad);
                    }
                    pages.BuildPages();
                }
            }

            foreach (AdElement element in elements)
            {
                if (!element.IsReady())
                {
                    yield return StartCoroutine(element.LoadingAd());
                }
            }
        }

        protected void CreateElement(AdsResponse.Ads.Ad ad)
        {
            GameObject obj = Instantiate(CController.Instance.stock.adElement, container);
            obj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform tr = (RectTransform)obj.transform;
            tr.anchoredPosition3D = new Vector3(tr.anchoredPosition.x, tr.anchoredPosition.y, 0);
            AdElement element = obj.GetComponent<AdElement>();
            element.SetAd(ad.id, ad.file, ad.url);
            elements.Add(element);
        }
    }
}
