using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test harness wiring four buttons to banner request, show, hide and destroy.
/// </summary>
public class CAdmobTest : MonoBehaviour {
    public Button requestButton;
    public Button showButton;
    public Button hideButton;
    public Button destroyButton;

    public string bannerId = "ca-app-pub-0000000000000000/0000000000";

    private BannerView bannerView;

    private bool shown = false;
    private bool ready = false;

    public void Start() {
        requestButton.onClick.AddListener(Request);
        showButton.onClick.AddListener(Show);
        hideButton.onClick.AddListener(Hide);
        destroyButton.onClick.AddListener(Destroy);
    }

    public void Request() {
        RequestBanner();
    }
    public void Show() {
        ShowBanner();
    }
    public void Hide() {
        HideBanner();
    }
    public void Destroy() {
        DestroyBanner();
    }

    // Returns an AdRequest with the test devices registered.
    protected AdRequest GetAdRequest() {
        return new AdRequest.Builder()
                .AddTestDevice(AdRequest.TestDeviceSimulator)                       // Simulator.
                .AddTestDevice("YOUR_TEST_DEVICE_ID")                               // My test device.
                .Build();
    }

    // ad Banner ===============================================================================
    #region Banner Ad
    // Request Banner.
    private void RequestBanner() {
        Debug.Log("-----------> AdMobManager: Request Banner!");
        // Cleared before a new banner is created so a previous load does not count for the new
        // view.
        ready = false;

        // Create a smart banner at the bottom of the screen, in place of the previous one.
        if (bannerView != null) bannerView.Destroy();
        bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);

        // Create the ad request.
        AdRequest request = GetAdRequest();

        // Load the banner with the request.
        bannerView.LoadAd(request);

        // Listen for events coming from the banner view.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        shown = false;
    }

    // Banner was loaded.
    protected void HandleOnAdLoaded(object sender, EventArgs args) {
        // Set only on success; a failed load leaves ready false.
        ready = true;
        Debug.Log("˜˜˜˜˜˜˜˜˜˜>>> AdMobManager.HandleOnAdLoaded");
    }

    // Banner failed to load.
    protected void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        Debug.Log("˜˜˜˜˜˜˜˜˜˜>>> AdMobManager.HandleOnAdFailedToLoad: " + args.Message);
    }

    // Banner Callback: Banner was clicked.
    protected void HandleOnAdOpened(object sender, EventArgs args) {
        Debug.Log("˜˜˜˜˜˜˜˜˜˜>>> AdMobManager.HandleOnAdOpened");
    }

    // Banner Callback: Banner was closed.
    protected void HandleOnAdClosed(object sender, EventArgs args) {
        Debug.Log("˜˜˜˜˜˜˜˜˜˜>>> AdMobManager.HandleOnAdClosed");
    }

    // Banner Callback: Banner was hiden, due opening of another window.
    protected void HandleOnAdLeavingApplication(object sender, EventArgs args) {
        Debug.Log("˜˜˜˜˜˜˜˜˜˜>>> AdMobManager.HandleOnAdLeavingApplication");
    }

    // Show Banner.
    protected void ShowBanner() {
        // Show before any request, or after destroy, only logs.
        if (bannerView != null) {
            Debug.Log("-----------> AdMobManager: Banner View Show!");
            bannerView.Show();
        }
        else {
            Debug.Log("-----------> AdMobManager: Banner View is null!!!");
        }
    }

    // Hide Banner.
    protected void HideBanner() {
        if (bannerView != null) {
            Debug.Log("-----------> AdMobManager: Hiding Banner!");
            bannerView.Hide();
        }
        else {
            Debug.Log("-----------> AdMobManager: Banner Hide ignored");
        }
    }

    // Destroy Banner.
    protected void DestroyBanner() {
        if (bannerView != null) {
            Debug.Log("-----------> AdMobManager: Destroy Banner!");
            bannerView.Destroy();
            // Nulled so later show, hide or destroy calls take the null branch instead of touching
            // a destroyed view.
            bannerView = null;
        }
        else {
            Debug.Log("-----------> AdMobManager: Destroy ignored!");
        }
    }

    #endregion Banner Ad
}
