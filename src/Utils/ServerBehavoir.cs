/*
 * Fetches categories, images and ads from a JSON web API and publishes each parsed reply. The
 * request coroutines share the busy flag: each waits until it is clear, sets it, sends a GET with
 * WWW and waits for it to finish. It then parses the text with JsonUtility into a cached field,
 * clears the flag, waits for the end of the frame and raises the static OnServerResponse with the
 * result, which may be null. Callers collect cached replies through the Retrieve methods, and
 * Restart stops every running coroutine and clears the flag.
 */
using ArtColoringBook.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ArtColoringBook.Utils
{
    public class ServerBehavoir : MonoBehaviour
    {

        public delegate void ConnectionFailed();

        /// <summary>
        /// Raised by the image requests when a reply cannot be parsed; it is static, so all
        /// instances share one handler list.
        /// </summary>
        public static ConnectionFailed OnConnectionFailed = null;

        [HideInInspector]
        public bool busy;

        /// <summary>
        /// Largest shorter screen side, in pixels, that still gets small images.
        /// </summary>
        public int sSize = 640;
        public int mSize = 1080;

        /// <summary>
        /// A static cache, so the first GetSize result serves every instance for the rest of the
        /// session.
        /// </summary>
        protected static string sizeString = null;

        public string categoriesUrl = "http://api.coloring-backend.example/api/resources/categories/";
        public string imagesUrl = "http://api.coloring-backend.example/api/resources/images/";
        public string adsUrl = "http://api.coloring-backend.example/api/ads/";
        public string viewedUrl = "http://api.coloring-backend.example/api/resources/image/view/";

        private JSON.CategoriesResponse categoriesResponse = null;
        private JSON.CategoriesIdResponse categoryResponse = null;
        private JSON.AdsResponse adsResponse = null;

        public static event Action<object> OnServerResponse;

        public void Restart()
        {
            // Stops every coroutine this component started, including one that holds busy, which
            // is why busy is cleared by hand here.
            StopAllCoroutines();
            busy = false;
        }

        public void RequestCategories()
        {
            StartCoroutine(RequestingCategories());
        }

        public CategoriesResponse RetrieveCategoriesResponse()
        {
            // Hands the reply over once; a second call returns null until another categories
            // request completes.
            CategoriesResponse result = categoriesResponse;
            categoriesResponse = null;

            return result;
        }

        /// <summary>
        /// Unlike the image requests, a null parse here does not raise OnConnectionFailed.
        /// </summary>
        public IEnumerator RequestingCategories()
        {
            while (busy)
            {
                yield return null;
            }
            Block();

            string request = categoriesUrl;

            CategoriesResponse res = null;
            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            Debug.Log("Request Categories:" + wwwText);
            res = FromReply<CategoriesResponse>(wwwText);
            categoriesResponse = res;

            Release();

            // Busy is cleared before the event, so a request that a handler starts does not wait.
            yield return new WaitForEndOfFrame();

            if (OnServerResponse != null)
                OnServerResponse(res);

        }

        /// <summary>
        /// Neither waits on busy nor sets it, so it can run alongside the other requests.
        /// </summary>
        public IEnumerator SendViewed(int id)
        {
            string request = viewedUrl + id + "/";
            ViewResponse res = null;
            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            res = JsonUtility.FromJson<ViewResponse>(wwwText);
            if (res != null)
                Debug.Log("View accepted. Result views: " + res.views);

        }

        public CategoriesIdResponse RetrieveCategoryResponse()
        {
            CategoriesIdResponse result = categoryResponse;
            categoryResponse = null;

            return result;
        }

        public string GetSize()
        {
            if (sizeString == null)
            {
                // Example: a 720 x 1280 screen has a shorter side of 720, above 640, so medium
                // images are chosen.
                float fScreen = Mathf.Min(Screen.width, Screen.height);
                
                if (fScreen <= sSize)
                {
                    sizeString = "small/";
                }
                else
                {
                    sizeString = "medium/";
                }
                

                Debug.Log("Chosen next size: " + sizeString);
            }

            return sizeString;
        }

        public IEnumerator RequestingCategory(int index = -1)
        {
            while (busy)
            {
                yield return null;
            }
            Block();


            string request = imagesUrl + GetSize();
            Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~ Requesting Category => " + request);

            // Without a category id all images are listed; both forms order newest first by the
            // "-created_at" field.
            if (index >= 0)
                request += "?category_id=" + index + "&ordering=-created_at";
            else
                request += "?ordering=-created_at";

            CategoriesIdResponse res = null;
            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            Debug.Log("RequestingCategory: " + wwwText);
            res = FromReply<CategoriesIdResponse>(wwwText);
            if (res == null)
            {
                Debug.Log("Unexpected input: " + wwwText);
                if (OnConnectionFailed != null)
                    OnConnectionFailed();
            }
            categoryResponse = res;
            Release();

            yield return new WaitForEndOfFrame();

            if (OnServerResponse != null)
                OnServerResponse(res);
        }

        public IEnumerator RequestingCategory(string filter)
        {
            while (busy)
            {
                yield return null;
            }
            Block();


            // The filter is appended right after the size segment, so it carries its own query
            // string.
            string request = imagesUrl + GetSize() + filter;

            CategoriesIdResponse res = null;
            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            Debug.Log("RequestingCategory: " + wwwText);
            res = FromReply<CategoriesIdResponse>(wwwText);
            if (res == null)
            {
                Debug.Log("Unexpected input: " + wwwText);
                if (OnConnectionFailed != null)
                    OnConnectionFailed();
            }
            categoryResponse = res;
            Release();

            yield return new WaitForEndOfFrame();

            if (OnServerResponse != null)
                OnServerResponse(res);
        }



        public IEnumerator RequestingBareCategory(string url)
        {
            while (busy)
            {
                yield return null;
            }

            BlockRequests();

            // A null or empty URL releases the flag and ends without setting categoryResponse or
            // raising OnServerResponse.
            if (url == null || url == string.Empty)
            {
                Release();
                yield break;
            }

            string request = url;

            CategoriesIdResponse res = null;
            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            res = FromReply<CategoriesIdResponse>(wwwText);
            if (res == null)
            {
                Debug.Log("Unexpected input: " + url + ": " + wwwText);
                if (OnConnectionFailed != null)
                    OnConnectionFailed();
            }
            categoryResponse = res;
            Release();

            yield return new WaitForEndOfFrame();

            if (OnServerResponse != null)
                OnServerResponse(res);
        }

        /// <summary>
        /// The reply as T, or null when its text is not JSON, such as an error page.
        /// </summary>
        private static T FromReply<T>(string text) where T : class
        {
            try
            {
                return JsonUtility.FromJson<T>(text);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private void BlockRequests()
        {
            Block();
        }

        public AdsResponse RetrieveAdsResponse()
        {
            // Unlike the other Retrieve methods, this one does not clear the cached reply.
            return adsResponse;
        }

        public IEnumerator RequestingAds()
        {
            while (busy)
            {
                yield return null;
            }
            Block();

            string request = adsUrl;

            WWW www = GetRequest(request);
            while (!www.isDone)
                yield return null;
            string wwwText = www.text;
            www.Dispose();
            Debug.Log("Ads: " + wwwText);
            AdsResponse res = null;
            // An empty reply leaves the result null.
            if (wwwText != null && wwwText != string.Empty)
            {
                // Wrapped in an object with an "ads" field because JsonUtility parses only objects
                // at the top level, not bare arrays.
                res = FromReply<AdsResponse>("{\"ads\":" + wwwText + "}");
                Debug.Log("Unexpected input: " + wwwText);
            }
            adsResponse = res;
            Release();

            yield return new WaitForEndOfFrame();

            if (OnServerResponse != null)
                OnServerResponse(res);
        }

        protected void Block()
        {
            busy = true;
        }

        protected void Release()
        {
            busy = false;
        }

        protected WWW GetRequest(string url)
        {
            // The request starts at once; callers poll isDone and dispose of it after reading the
            // text.
            return new WWW(url);
        }



    }
}
