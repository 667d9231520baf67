// Stand-in for the AdMob wrapper (AdMobManager): keeps its ids, never shows an ad, prints what it is asked.
using System;
using UnityEngine;

/// <summary>
/// The ad wrapper, made on first use on a DontDestroyOnLoad GameObject. Rewarded videos fail,
/// interstitials are not shown, banner and native ad calls print.
/// </summary>
public class AdMobManager : MonoBehaviour
{
    private static AdMobManager instance;

    private string appId;
    private string bannerId;
    private string interstitialId;
    private string nativeAdExpressId;
    private string rewardedVideoId;

    public static AdMobManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AdMobManager>();
            }
            if (instance == null)
            {
                GameObject go = new GameObject("AdMobManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AdMobManager>();
            }
            return instance;
        }
    }

    public void SetAdIds(string appId, string bannerId, string interstitialId, string nativeAdExpressId, string rewardedVideoId)
    {
        this.appId = appId;
        this.bannerId = bannerId;
        this.interstitialId = interstitialId;
        this.nativeAdExpressId = nativeAdExpressId;
        this.rewardedVideoId = rewardedVideoId;
        Debug.Log("AdMobManager: ids app " + appId + ", banner " + bannerId + ", interstitial " + interstitialId
            + ", native " + nativeAdExpressId + ", rewarded " + rewardedVideoId);
    }

    public void InitAdmobAds(bool enableBanner, bool enableInterstitial, bool enableNative)
    {
        Debug.Log("AdMobManager: init app " + appId + " (banner " + enableBanner + ", interstitial "
            + enableInterstitial + ", native " + enableNative + ")");
    }

    /// <summary>No video can be shown here: calls onFail at once.</summary>
    public void ShowRewardedVideo(Action onSuccess, Action onFail)
    {
        Debug.Log("AdMobManager: rewarded video " + rewardedVideoId + " not available");
        if (onFail != null)
        {
            onFail();
        }
    }

    /// <summary>No interstitial is loaded here: false, and onClosed is not called.</summary>
    public bool ShowInterstitial(Action onClosed)
    {
        Debug.Log("AdMobManager: interstitial " + interstitialId + " not loaded");
        return false;
    }

    public void ShowBanner()
    {
        Debug.Log("AdMobManager: show banner " + bannerId);
    }

    public void HideBanner()
    {
        Debug.Log("AdMobManager: hide banner " + bannerId);
    }

    public void ShowNativeExpressAds()
    {
        Debug.Log("AdMobManager: show native ad " + nativeAdExpressId);
    }

    public void HideNativeExpressAds()
    {
        Debug.Log("AdMobManager: hide native ad " + nativeAdExpressId);
    }

    public void DestroyAdViews()
    {
        Debug.Log("AdMobManager: destroy ad views");
    }

    /// <summary>
    /// The size in screen pixels of a bottom smart banner on this screen: the full width, and the
    /// phone banner height of 50 dp on a screen 360 dp wide (150 px on a 1080 px wide screen).
    /// </summary>
    public Vector2 GetBannerSize()
    {
        return new Vector2(Screen.width, Mathf.Round(Screen.width * 50f / 360f));
    }
}
