// Stand-in for the Google Mobile Ads (AdMob) SDK: banner views that never fill, as there is no ad network here.
using System;
using System.Collections;
using System.Collections.Generic;
using Plugins;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>Where a banner sits on the screen.</summary>
    public enum AdPosition
    {
        Bottom,
    }

    /// <summary>A banner size.</summary>
    public class AdSize
    {
        /// <summary>Full screen width, height by screen size.</summary>
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        private readonly string name;

        private AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>An ad request: the test devices it names.</summary>
    public class AdRequest
    {
        /// <summary>The id that stands for the emulator as a test device.</summary>
        public const string TestDeviceSimulator = "SIMULATOR";

        private readonly List<string> testDevices;

        private AdRequest(List<string> testDevices)
        {
            this.testDevices = testDevices;
        }

        public override string ToString()
        {
            return "AdRequest(test devices: " + string.Join(", ", testDevices) + ")";
        }

        /// <summary>Builds an AdRequest.</summary>
        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(testDevices));
            }
        }
    }

    /// <summary>Arguments of a failed ad load.</summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// A banner view. LoadAd fails: OnAdFailedToLoad is raised on the next frame (a load is
    /// asynchronous in the SDK, so handlers added right after LoadAd still hear it). Show, Hide and
    /// Destroy print.
    /// </summary>
    public class BannerView
    {
        // Raised only by a real ad network, never here.
#pragma warning disable 0067
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 0067

        private readonly string adUnitId;
        private bool destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            Debug.Log("GoogleMobileAds: BannerView " + adUnitId + " " + adSize + " at " + position);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("GoogleMobileAds: LoadAd " + adUnitId + " with " + request);
            PluginRunner.Run(FailingLoad());
        }

        public void Show()
        {
            Debug.Log("GoogleMobileAds: Show banner " + adUnitId);
        }

        public void Hide()
        {
            Debug.Log("GoogleMobileAds: Hide banner " + adUnitId);
        }

        public void Destroy()
        {
            destroyed = true;
            Debug.Log("GoogleMobileAds: Destroy banner " + adUnitId);
        }

        private IEnumerator FailingLoad()
        {
            yield return null;
            if (destroyed)
            {
                yield break;
            }
            AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs { Message = "No fill: there is no ad network here" };
            Debug.Log("GoogleMobileAds: banner " + adUnitId + " failed to load: " + args.Message);
            if (OnAdFailedToLoad != null)
            {
                OnAdFailedToLoad(this, args);
            }
        }
    }
}
