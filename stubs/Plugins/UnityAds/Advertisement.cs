// Stand-in for Unity Ads (UnityEngine.Advertisements): never ready, every show fails.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>How a shown ad ended.</summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    /// <summary>Options of a show: the callback that hears the result.</summary>
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Unity Ads: no ad is ever ready; a show with options reports Failed.</summary>
    public static class Advertisement
    {
        public static void Initialize(string gameId)
        {
            Debug.Log("UnityAds: Initialize " + gameId);
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Show()
        {
            Debug.Log("UnityAds: Show (no ad ready)");
        }

        /// <summary>Prints the request and calls options.resultCallback(ShowResult.Failed).</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("UnityAds: Show " + placementId + " (no ad ready)");
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Failed);
            }
        }
    }
}
