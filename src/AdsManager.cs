/*
 * Routes ad requests to two providers: AdMob through AdMobManager and Unity Ads through
 * Advertisement. Start loads the store-specific AdMob ids, initializes the providers and then sets
 * _inited. Banner, native and interstitial requests need _inited and billing reporting ads on.
 * Rewarded video outcomes from either provider end at the static OnRewarded or
 * OnRewardedVideoClosed delegates, so callers subscribe there before calling ShowRewardedVideo.
 */
using UnityEngine;
using ArtColoringBook.Core;
using UnityEngine.Advertisements;
public class AdsManager : MonoBehaviour
{
    private static AdsManager instance;

	/// <summary>
	/// Finds the scene's AdsManager on first access and caches it. If there is none,
	/// FindObjectOfType returns null, and the search runs again on the next access.
	/// </summary>
	public static AdsManager Instance
	{
		get	
		{
			if(instance == null)
			{
				instance = FindObjectOfType<AdsManager> ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Static, so every caller shares one set of subscribers. Every success path calls this
	/// delegate. Skips, failures and refused requests call OnRewardedVideoClosed.
	/// </summary>
	public static OnRewardedVideoSuccess OnRewarded;
	public static OnRewardedVideoFail OnRewardedVideoClosed;

    public AdmobAds admobSettings;
    public ChartboostAds cbSettings;
    public bool unityReward;
    public bool unityInterstitial;

    /// <summary>
    /// Set at the end of Start. Until then, banner, native and interstitial requests are ignored
    /// and AdMob rewarded requests fail at once.
    /// </summary>
    bool _inited;

	
	public delegate void OnRewardedVideoSuccess();
	public delegate void OnRewardedVideoFail();
	public delegate void OnInterstitialFinished();
    

	void Start()
	{
        // Amazon builds use the amazon ids and every other build uses the android ids; the iOS ids
        // are never picked here.
        if(CController.IsAmazon)
        {
            AdMobManager.Instance.SetAdIds(admobSettings.amazonAppId, admobSettings.amazonBannerId, admobSettings.amazonInterstitialAdId, admobSettings.amazonNativeAdExpressId, admobSettings.amazonRewardedVideoId);
        }
        else 
        {
            AdMobManager.Instance.SetAdIds(admobSettings.androidAppId, admobSettings.androidBannerId, admobSettings.androidInterstitialAdId, admobSettings.androidNativeAdExpressId, admobSettings.androidRewardedVideoId);
        }

        AdMobManager.Instance.InitAdmobAds(admobSettings.enableBannerAds, admobSettings.enableInterstitialAds, admobSettings.enableNativeAds);

        if(unityReward)
        {
            Advertisement.Initialize(admobSettings.androidRewardedVideoId);
        }
        
        _inited = true;

	}

	public void ShowRewardedVideo()
	{
        // Fails at once only when neither path can run. With unityReward set, the Unity Ads path
        // is taken even before Start has run.
        if (!_inited && !unityReward)
        {
            HandleRewardedVideoFail();
            return;
        }

        if (unityReward)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            Debug.Log("Show Unity Rewarded Ads");
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            AdMobManager.Instance.ShowRewardedVideo(HandleRewardedVideoSuccess, HandleRewardedVideoFail);
        }
	}

    /// <summary>
    /// Only Finished rewards the player. Skipped and Failed both raise OnRewardedVideoClosed, so
    /// listeners cannot tell a skip from a failure.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");

            if (OnRewarded != null)
            {
                OnRewarded();
            }

        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
            if (OnRewardedVideoClosed != null)
            {
                OnRewardedVideoClosed();
            }

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
            if (OnRewardedVideoClosed != null)
            {
                OnRewardedVideoClosed();
            }
        }
    }

    protected void HandleRewardedVideoSuccess()
    {

        if (OnRewarded != null)
        {
            OnRewarded();
        }
    }

    protected void HandleRewardedVideoFail()
    {

        if (OnRewardedVideoClosed != null)
        {
            OnRewardedVideoClosed();
        }
    }

	public void ShowInterstitialAd()
	{
        if (!_inited || !CController.Instance.billing.IsAdsOn)
        {
            return;
        }

        // Unity Ads is used only when it is enabled and an ad is ready; otherwise the request goes
        // to AdMob, whose boolean result only decides the log line.
        if(unityInterstitial && Advertisement.IsReady())
        {
            Advertisement.Show();
        }
        else
        {
            if (AdMobManager.Instance.ShowInterstitial(null))
            {
                Debug.Log("Show Interstitial Ads");
            }
        }
	}
		
	public void ShowBanner()
	{
        if (!_inited || !CController.Instance.billing.IsAdsOn)
        {
            return;
        }

        AdMobManager.Instance.ShowBanner();
	}

	/// <summary>
	/// Hiding is not gated by _inited or billing, unlike showing.
	/// </summary>
	public void HideBanner()
	{
        AdMobManager.Instance.HideBanner();
	}

	public void ShowNativeAds()
	{
		if (!_inited || !CController.Instance.billing.IsAdsOn)
		{
			return;
		}

		AdMobManager.Instance.ShowNativeExpressAds();
	}

	public void HideNativeAds()
	{
        AdMobManager.Instance.HideNativeExpressAds();
	}

    public void DestroyAdmobViews()
    {
        AdMobManager.Instance.DestroyAdViews();
    }
}

/// <summary>
/// Per-store ad unit ids plus the switches passed to InitAdmobAds; banner and interstitial ads
/// default on, native ads off.
/// </summary>
[System.Serializable]
public class AdmobAds
{
    public string amazonAppId;
    public string androidAppId;
    public string iOSAppId;

    public string amazonBannerId;
    public string androidBannerId;
    public string iOSBannerId;

    public string amazonInterstitialAdId;
    public string androidInterstitialAdId;
    public string iOSInterstitialAdId;

    public string amazonNativeAdExpressId;
    public string androidNativeAdExpressId;
    public string iOSNativeAdExpressId;

    public string amazonRewardedVideoId;
    public string androidRewardedVideoId;
    public string iOSRewardedVideoId;

    public bool enableBannerAds = true;
    public bool enableInterstitialAds = true;
    public bool enableNativeAds;
}

[System.Serializable]
public class ChartboostAds
{
    public string androidAdId;
    public string androidSignature;
    public string iOSAdId;
    public string iOSSignature;

    public bool enableChartboost = true;
}
