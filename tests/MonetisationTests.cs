/*
 * Drives the running game through the Play, Commands and Runtime helpers against a Backend fixture
 * shared by the class. Most checks read either the text lines the game prints (captured by
 * Commands) or the live state of scene objects. Most tests boot on a fresh engine folder. The
 * tests that check persisted settings call Play.Menu again with the same folder to reboot. The
 * covered flows are the subscription popup, control panel, rate-us prompt, ad calls and analytics
 * events. Purchases succeed only through Buy, which invokes an IAP button's completion event
 * directly. Static hooks such as AdsManager.OnRewardedVideoClosed and CController.IsAmazon are set
 * back after use.
 */
using System;
using System.IO;
using System.Linq;
using ArtColoringBook.Core;
using ArtColoringBook.Menu;
using ArtColoringBook.Model;
using Facebook.Unity;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace ArtColoringBook.Tests
{
    /// <summary>Subscriptions, control panel, rate-us, ads and analytics, and their branches.</summary>
    public class MonetisationTests : IClassFixture<Backend>
    {
        /// <summary>
        /// xUnit's IClassFixture creates one Backend and hands the same instance to every test in
        /// this class.
        /// </summary>
        private readonly Backend backend;

        public MonetisationTests(Backend backend)
        {
            this.backend = backend;
        }

        private static SubsucriptionUI Popup()
        {
            // The popup is looked up by name on each call, so a helper always sees the instance in
            // the currently loaded scene.
            return Play.Get<SubsucriptionUI>("SubscriptionPopup");
        }

        private static string State()
        {
            // Tests compare this against the animator states "Open" and "Close" to tell whether
            // the popup is showing.
            return Popup().GetComponent<Animator>().PlayedState;
        }

        /// <summary>Taps premium sketch 5 (first on Popular) and waits for the popup to take taps.</summary>
        private static void Locked()
        {
            // Preview_11 on screen means the Popular page is not shown yet, so the helper pages
            // and taps the label clone marked #3 to switch.
            if (Runtime.Find("Preview_11") != null)
            {
                Play.Page();
                Commands.Run("tapon Label(Clone)#3");
            }
            // Waiting for Preview_5's texture makes sure the press lands on a loaded preview
            // rather than a placeholder.
            Play.Until(() => Runtime.Find("Preview_11") == null && Play.Get<RawImage>("Preview_5")?.texture != null, "the Popular page");
            Play.Press("Preview_5");
            // The popup's CanvasGroup becomes interactable only when it can take clicks, so later
            // clicks on offer buttons don't get lost.
            Play.Until(() => Popup().GetComponent<CanvasGroup>().interactable, "the subscription popup");
        }

        /// <summary>FreeWeek, Week, Month, Year, RemoveAds shown.</summary>
        private static bool[] Offers(SubsucriptionUI ui)
        {
            // activeSelf reports each button's own active flag, so a hidden parent would not
            // change the result.
            return new[] { ui.freeWeeklySupsctictionButton, ui.weeklySupsctictionButton, ui.monthlySupsctictionButton, ui.yearSupsctictionButton, ui.RemoveAdsButton }
                .Select(b => b.gameObject.activeSelf).ToArray();
        }

        /// <summary>The test's own successful purchase.</summary>
        private static string Buy(Button button)
        {
            IAPButton iap = button.GetComponent<IAPButton>();
            // The product id serves as both the id and the store-specific id. The captured output
            // of the handlers is returned together with a short wait, so their follow-up steps
            // have run by the time the caller checks state.
            return Commands.Capture(() => iap.onPurchaseComplete.Invoke(new Product(new ProductDefinition(iap.productId, iap.productId)))) + Commands.Run("wait 0.1");
        }

        private static void InOrder(string text, params string[] lines)
        {
            // Each search starts just past the previous match, so lines must appear in the given
            // order, and a repeated line needs a separate occurrence each time. The failure
            // message shows the chain and the full text.
            int at = 0;
            foreach (string line in lines)
            {
                at = text.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(at >= 0, string.Join(" < ", lines) + " in:\n" + text);
                at += line.Length;
            }
        }

        [Fact]
        public void PremiumSketch_Popup_RefusedOrClosed_FailCallback_Locked_OwnPurchaseOpensIt_RemoveAdsTurnsAdsOff()
        {
            Play.Menu(backend, TestKit.FreshEngine());
            SubsucriptionUI ui = Popup();
            JalleraIAPManager store = CController.Instance.billing;
            Sketch failed = null;
            // The fail callback gets the sketch that opened the popup, which lets the test check
            // that both the refusal and the close report sketch 5.
            ui.onFailPurchase += (s, p, image) => failed = image;

            Locked();
            Assert.Equal(new[] { true, true, true, true, true }, Offers(ui));
            Assert.Equal(new[] { "$1.99", "$4.99", "$29.99", "$2.99" }, new[] { ui.WeeklySubsPrice, ui.MonthlySubsPrice, ui.YearlySubsPrice, ui.RemoveAdsPrice }.Select(t => t.text));
            // The backend refuses this store purchase. The popup then closes and runs the fail
            // callback, as the next assertion checks.
            Assert.Contains("purchase of monthly_subscription refused", Commands.Run("click MonthButton"));
            Assert.Equal(new object[] { "Close", 5 }, new object[] { State(), failed.id });
            failed = null;
            Locked();
            // Closing by hand also runs the fail callback. The wait gives a scene load time to
            // start, and the absent "Loading Coloring" line shows that the sketch stayed locked.
            string text = Commands.Run("click SubscriptionClose") + Commands.Run("wait 1");
            Assert.Equal(new object[] { "Close", 5 }, new object[] { State(), failed.id });
            Assert.DoesNotContain("Loading Coloring", text);

            // Opened from the control panel, the popup has no sketch. Buying remove-ads turns ads
            // off and closes the popup, but does not count as a subscription.
            Commands.Run("click PremiumButton");
            Buy(ui.RemoveAdsButton);
            Assert.Equal(new object[] { false, false, "Close" }, new object[] { store.IsAdsOn, store.IsSubscribed, State() });
            Locked();
            // A successful monthly purchase from the locked sketch opens it in colouring, with
            // sketch 5 selected.
            Play.Wait(Buy(ui.monthlySupsctictionButton), "Coloring");
            Assert.Equal(5, CController.Instance.User.GetSelected());
            Assert.True(store.IsSubscribed);
        }

        [Fact]
        public void ControlPanel_Premium_RateUsOfCourseGo_Instagram_SoundKeptAcrossAReboot()
        {
            // The folder is kept so that the later Play.Menu call reboots on the same saved
            // preferences.
            string dir = TestKit.FreshEngine();
            Play.Menu(backend, dir);
            Func<string> icon = () => Play.Get<Image>("SoundButton").sprite.name;

            Commands.Run("click PremiumButton");
            Assert.Equal("Open", State());
            Commands.Run("click SubscriptionClose");
            Commands.Run("click RateUsButton");
            Commands.Run("click OfCourseButton");
            // Of course leads to a Go button that opens the store's rate URL and stores Rated = 1.
            Assert.Contains("OpenURL: " + JalleraMonatization.Instance.rateURL, Commands.Run("click GoToButton"));
            Assert.Equal(1, PlayerPrefs.GetInt("Rated", 0));
            Assert.Contains("OpenURL: https://www.instagram.com/", Commands.Run("click InstagramButton"));

            Assert.Equal("sound_on", icon());
            Commands.Run("click SoundButton");
            Assert.Equal("sound_off", icon());
            // After the reboot on the same folder the icon is still sound_off, which shows that
            // the choice was saved.
            Play.Menu(backend, dir);
            Assert.Equal("sound_off", icon());
            Commands.Run("click SoundButton");
            Assert.Equal("sound_on", icon());
        }

        [Fact]
        public void RateUs_AskedAfterAFinishedImageUntilAnswered_NoMailsAScreenshot()
        {
            string dir = TestKit.FreshEngine();
            Play.Menu(backend, dir);
            // A fresh install has no finished image yet, so no rate-us popup appears on the menu.
            Assert.Null(Runtime.Find("DoYouLikePopup"));

            Play.Colour(11);
            Play.Go("click BackButton", "Menu");
            // Closing the popup is not an answer: after the reboot it shows again, which is why
            // the No button can be clicked there.
            Commands.Run("click DoYouLikePopupClose");
            Play.Menu(backend, dir);
            Commands.Run("click NoButton");
            // Mailing us goes through NativeShare with a screenshot saved in the engine folder's
            // Shared directory. Its size is checked at 1080 by 1920.
            Assert.Contains("NativeShare: mail to feedback@mail.example, subject \"User Feedback\"", Commands.Run("click MailUsButton"));
            Texture2D shot = Play.Png(Path.Combine(dir, "Shared", "Mail1.png"));
            Assert.Equal(new[] { 1080, 1920 }, new[] { shot.width, shot.height });

            // After No and the mail, the popup has been answered, and a reboot no longer shows it.
            Play.Menu(backend, dir);
            Assert.Null(Runtime.Find("DoYouLikePopup"));
        }

        [Fact]
        public void Ads_BannerInColouringAndShare_InterstitialLeavingColouring_Native_Rewarded_NoneWhileOff()
        {
            // The boot text logs the ad ids that were chosen, and the line here checks the
            // non-Amazon ones.
            string text = Play.Menu(backend, TestKit.FreshEngine());
            Assert.Contains("ids app ca-app-pub-0000000000000000~0000000001, banner ca-app-pub-0000000000000000/0000000002,", text);

            text = Play.Colour(11) + Play.Go("click ShareButton", "Share") + Play.Go("click BackButton", "Coloring");
            // Entering colouring, going to Share and coming back each hide the banner or show it
            // again, and the sequence ends with it shown in colouring.
            InOrder(text, "show banner", "hide banner", "show banner", "hide banner", "show banner");
            text = Play.Go("click BackButton", "Menu");
            // Leaving colouring shows an interstitial and hides the banner, and the menu never
            // shows the banner again.
            InOrder(text, "interstitial", "hide banner");
            Assert.DoesNotContain("show banner", text);
            Commands.Run("click DoYouLikePopupClose");
            Play.Page();
            Assert.Contains("show native ad", Commands.Run("click Tab_MoreGames"));
            int closed = 0;
            // The hook is static, so it is reset to null at once to keep later tests from counting
            // closes.
            AdsManager.OnRewardedVideoClosed = () => closed++;
            Assert.Contains("rewarded video", Commands.Capture(AdsManager.Instance.ShowRewardedVideo));
            AdsManager.OnRewardedVideoClosed = null;
            Assert.Equal(1, closed);

            Commands.Run("click Tab_Library");
            Commands.Run("click PremiumButton");
            Buy(Popup().RemoveAdsButton);
            text = Play.Colour(11) + Play.Go("click BackButton", "Menu") + Commands.Run("click DoYouLikePopupClose") + Commands.Run("click Tab_MoreGames");
            // With ads bought off, the same colouring round and the More Games tab print no AdMob
            // show or interstitial line.
            Assert.DoesNotContain("AdMobManager: show", text);
            Assert.DoesNotContain("interstitial", text);
        }

        [Fact]
        public void Analytics_OpenImageShareOffersInvite_ReachFirebaseAndFacebook()
        {
            string text = Play.Menu(backend, TestKit.FreshEngine()) + Play.Colour(11) + Play.Go("click ShareButton", "Share");
            text += Commands.Run("click FacebookButton") + Commands.Run("click HashtagAddButton") + Play.Go("click DoneButton", "Menu");
            // Each offer is clicked in a freshly opened popup, and each click logs its own click
            // event.
            foreach (string offer in new[] { "FreeWeekButton", "MonthButton", "YearButton", "RemoveAdsButton" })
            {
                text += Commands.Run("click PremiumButton") + Commands.Run("click " + offer);
            }
            text += Commands.Run("click Tab_Invite");

            // Events without parameters print "{}". The image events carry ImageID, which is
            // quoted for Firebase and bare for Facebook.
            foreach (string e in new[] { "First_Open", "Weekly_sub_7Day_Free_Click", "Monthly_sub_Click", "Yearly_sub_Click", "Remove_ads_Click", "Invite_Click" })
            {
                Assert.Contains("Firebase: event " + e + " {}", text);
                Assert.Contains("Facebook: app event " + e + " {}", text);
            }
            foreach (string e in new[] { "Image_start", "Images_finished", "Image_shared" })
            {
                Assert.Contains("Firebase: event " + e + " {ImageID = \"11\"}", text);
                Assert.Contains("Facebook: app event " + e + " {ImageID = 11}", text);
            }
        }

        [Fact]
        public void FacebookEvents_HeldBeforeItStarts_SentInOrderWhenItStarts()
        {
            // The Facebook stub is reset to its not-started state, and the boot runs no frame, so
            // Facebook has not started while the events are logged.
            FB.ResetForTests();
            Game.Boot(TestKit.FreshEngine(), backend.Base);
            string held = Commands.Capture(() =>
            {
                Runtime.LoadScene("Login");
                FireBaseDude.Instance.LogOpen();
                FireBaseDude.Instance.LogShare("7");
            });
            // Firebase gets each event at once, while Facebook holds its copies.
            Assert.Contains("Firebase: event Image_shared", held);
            Assert.DoesNotContain("Facebook: app event", held);

            // The first frame starts Facebook, and it sends the held events after its
            // "initialised" line, in the order they were logged.
            InOrder(Commands.Capture(() => Game.Frames(1)), "Facebook: initialised", "app event App_Open {}", "app event Image_shared {ImageID = 7}");
        }

        [Fact]
        public void AdmobTest_RequestShowHideDestroy_PrintTheirLines_SecondDestroyIgnored()
        {
            Game.Boot(TestKit.FreshEngine(), backend.Base);
            Commands.Capture(() => Game.Start("AdmobTest"));

            // The four buttons are clicked once each, and their outputs are joined, so InOrder can
            // check the sequence across all four clicks.
            string text = string.Concat(new[] { "Request", "Show", "Hide", "Destroy" }.Select(b => Commands.Run("click " + b + "Button")));
            InOrder(text, "Request Banner!", "LoadAd", "HandleOnAdFailedToLoad: No fill", "View Show!", "Show banner", "Hiding Banner!", "Hide banner", "Destroy Banner!", "Destroy banner");
            // After the banner is destroyed, a second destroy only prints that it was ignored.
            Assert.Contains("Destroy ignored!", Commands.Run("click DestroyButton"));
        }

        /// <summary>Open overrides Setup's weekly flags by the store; a close runs the fail callback unless this opening's purchase succeeded.</summary>
        [Fact]
        public void SubscriptionPopup_SetupFlags_StoreDrivenOffers_ClosePaths()
        {
            Play.Menu(backend, TestKit.FreshEngine());
            SubsucriptionUI ui = Popup();
            int fails = 0;
            int successes = 0;
            ui.onFailPurchase += (s, p, i) => fails++;
            ui.onSuccessPurchase += (s, p, i) => successes++;

            // Setup's flags hide both weekly offers. Remove-ads is shown although its flag is not
            // passed.
            ui.Setup(null, null, Visible.Month | Visible.Year);
            Assert.Equal(new[] { false, false, true, true, true }, Offers(ui));
            ui.Close();
            // Open takes the weekly flags from the store and shows all five offers again, whatever
            // Setup passed.
            ui.Open();
            Assert.Equal(new[] { true, true, true, true, true }, Offers(ui));
            // A success during this opening makes the following Close skip the fail callback, so
            // only the success count rises.
            ui.OnSuccess(null);
            ui.Close();
            Assert.Equal(new[] { 0, 1 }, new[] { fails, successes });

            JalleraMonatization.Instance.SetWeeklySubPlayerPref("false", true, false);
            JalleraMonatization.Instance.SetRemoveAdsPlayerPref("true", false, false);
            ui.Setup(null, null, Visible.Year);
            ui.Open();
            // With the weekly and remove-ads preferences changed as above, Open shows only the
            // Year offer.
            Assert.Equal(new[] { false, false, false, true, false }, Offers(ui));
            // The close button goes the same way as Close: with no success in this opening, it
            // runs the fail callback once.
            ui.closeButton.onClick.Invoke();
            Assert.Equal(new[] { 1, 1 }, new[] { fails, successes });
        }

        [Fact]
        public void AdsManager_BeforeStart_NoAd_RewardedEndsAtOnceOrThroughUnityAds_AmazonIds()
        {
            Play.Menu(backend, TestKit.FreshEngine());
            // A new AdsManager has not had its first frame yet, so the calls below come before its
            // Start.
            AdsManager ads = new GameObject("Ads").AddComponent<AdsManager>();
            ads.admobSettings = new AdmobAds { amazonAppId = "amazon-app", amazonBannerId = "amazon-banner", androidRewardedVideoId = "android-video" };
            int closed = 0;
            AdsManager.OnRewardedVideoClosed = () => closed++;
            string early = Commands.Capture(() =>
            {
                ads.ShowBanner();
                ads.ShowInterstitialAd();
                ads.ShowNativeAds();
                // Before Start, a rewarded video ends at once and calls the close hook. With
                // unityReward set it goes through Unity Ads, which also closes, so the count
                // reaches 2.
                ads.ShowRewardedVideo();
                ads.unityReward = true;
                ads.ShowRewardedVideo();
            });
            AdsManager.OnRewardedVideoClosed = null;
            // IsAmazon is static and set only for the first frame, which makes Start choose the
            // Amazon ids. It is set back right after.
            CController.IsAmazon = true;
            string start = Commands.Capture(() => Game.Frames(1));
            CController.IsAmazon = false;

            Assert.Equal(2, closed);
            Assert.DoesNotContain("AdMobManager", early);
            Assert.Contains("UnityAds: Show rewardedVideo", early);
            Assert.Contains("ids app amazon-app, banner amazon-banner", start);
            Assert.Contains("UnityAds: Initialize android-video", start);
        }

        /// <summary>Doubles go as numbers, the rest as text (null as ""), FBID when the user has one; held events go before a new one.</summary>
        [Fact]
        public void FireBaseDude_ConvertsParameters_SendsHeldEventsBeforeANewOne()
        {
            Play.Menu(backend, TestKit.FreshEngine());
            FireBaseDude dude = FireBaseDude.Instance;
            // With a Facebook id on the user, each event carries it as FBID.
            CController.Instance.User.fbId = "fb42";

            // The float 2.5 goes out as a number to both services. A null image id goes out as
            // empty text.
            string text = Commands.Capture(() => dude.LogRemoveAds(2.5f)) + Commands.Capture(() => dude.LogImageOpened(null));
            Assert.Contains("Firebase: event Remove_ads_Buy {FBID = \"fb42\", VALUE = 2.5}", text);
            Assert.Contains("Facebook: app event Remove_ads_Buy {FBID = fb42, VALUE = 2.5}", text);
            Assert.Contains("Firebase: event Image_start {ImageID = \"\"}", text);

            // An empty id leaves FBID out, as the "{}" of Yearly_sub_Click below shows.
            CController.Instance.User.fbId = string.Empty;
            FB.ResetForTests();
            Commands.Capture(() => dude.LogOpen());
            Commands.Capture(() => dude.LogYearlySubClick());
            // Events logged before this call are held. The next event sends them first, in the
            // order they were logged.
            FB.Init();
            InOrder(Commands.Capture(() => dude.LogShare("3")), "app event App_Open", "app event Yearly_sub_Click {}", "app event Image_shared");
        }
    }
}
