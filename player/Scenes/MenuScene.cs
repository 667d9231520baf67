using System;
using System.Collections.Generic;
using ArtColoringBook.Menu;
using ArtColoringBook.Menu.Popups;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player.Scenes
{
    /// <summary>
    /// The Menu scene, laid out on a 1080x1920 canvas (y up from the centre): control panel and top
    /// ad carousel at the top, then the Library (label strip over the category pages), My Works and
    /// More Games tabs in the same place, the tab bar at the bottom, the popups, and the veil.
    /// </summary>
    public static class MenuScene
    {
        private const float PageY = -140f;
        private const float PageHeight = 1240f;

        public static void Build()
        {
            CMenuScene scene = Ui.Scene<CMenuScene>("MenuScene", "menu_background");
            Transform c = scene.container;

            scene.controlPanel = ControlPanel(c);
            scene.topAds = TopAds(c);

            GameObject library = Ui.Node("Library", c, 0, 0, 1080, 1920);
            CanvasGroup libraryGroup = library.AddComponent<CanvasGroup>();
            scene.categories = CategoryPages(library.transform, scene);

            GameObject myWorks = Ui.Node("MyWorks", c, 0, 0, 1080, 1920);
            CanvasGroup myWorksGroup = myWorks.AddComponent<CanvasGroup>();
            MyCategory myCategory = MyWorksPage(myWorks.transform, scene);

            GameObject moreGames = Ui.Node("MoreGames", c, 0, 0, 1080, 1920);
            CanvasGroup moreGamesGroup = moreGames.AddComponent<CanvasGroup>();
            MoreGames moreGamesPage = MoreGamesPage(moreGames.transform);

            GameObject tabs = Ui.Node("Tabs", c, 0, -860, 1080, 200);
            ButtonController tabBar = tabs.AddComponent<ButtonController>();
            tabBar.LibraryBtn = Ui.Button("Tab_Library", tabs.transform, -405, 0, 270, 200, "Library", null);
            tabBar.MyWorksBtn = Ui.Button("Tab_MyWorks", tabs.transform, -135, 0, 270, 200, "My Works", null);
            tabBar.MoreGamesBtn = Ui.Button("Tab_MoreGames", tabs.transform, 135, 0, 270, 200, "More Games", null);
            tabBar.InviteBtn = Ui.Button("Tab_Invite", tabs.transform, 405, 0, 270, 200, "Invite", null);
            tabBar.Library = libraryGroup;
            tabBar.MyWorks = myWorksGroup;
            tabBar.MoreGames = moreGamesGroup;
            tabBar.category = myCategory;
            tabBar.ads = moreGamesPage;

            scene.rateManager = RateManager(c);
            scene.subscription = Subscription(c);

            Ui.Veil(scene);

            // The My Works and More Games tabs start hidden (ButtonController shows one at a time).
            myWorksGroup.alpha = 0f;
            myWorks.SetActive(false);
            moreGamesGroup.alpha = 0f;
            moreGames.SetActive(false);
        }

        private static CControlPanel ControlPanel(Transform parent)
        {
            GameObject go = Ui.Node("ControlPanel", parent, 0, 900, 1080, 120);
            CControlPanel panel = go.AddComponent<CControlPanel>();
            panel.PremiumBtn = Ui.Button("PremiumButton", go.transform, -405, 0, 250, 100, "Premium", null);
            panel.RateUsBtn = Ui.Button("RateUsButton", go.transform, -135, 0, 250, 100, "Rate us", null);
            panel.InstagramBtn = Ui.Button("InstagramButton", go.transform, 135, 0, 250, 100, "Instagram", null);
            panel.SoundBtn = Ui.Button("SoundButton", go.transform, 405, 0, 250, 100, null, null);
            panel.soundOn = Ui.Sprite("sound_on");
            panel.soundOff = Ui.Sprite("sound_off");
            return panel;
        }

        /// <summary>The top ad carousel: its collider takes the presses; the ads sit in a row in the container.</summary>
        private static CTopAdController TopAds(Transform parent)
        {
            GameObject go = Ui.Node("TopAds", parent, 0, 660, 1080, 360);
            go.AddComponent<BoxCollider2D>();
            GameObject row = Ui.Node("TopAdsContainer", go.transform, 0, 0, 1080, 360);
            row.AddComponent<StackLayout>();
            CTopAdController controller = go.AddComponent<CTopAdController>();
            controller.container = Ui.Rect(row);
            controller.scrollRect = Ui.Scroll(go, Ui.Rect(row), false);
            return controller;
        }

        /// <summary>
        /// The label strip (left-aligned, as wide as its labels) over the racks strip (one page
        /// wide, the pages in a row after it); both strips have a collider and a mouse retranslator.
        /// </summary>
        private static Categories CategoryPages(Transform parent, CMenuScene scene)
        {
            GameObject go = Ui.Node("Categories", parent, 0, PageY, 1080, PageHeight);

            GameObject labels = Ui.Node("Labels", go.transform, -540, PageHeight / 2f - 50f, 0, 100);
            Ui.Rect(labels).pivot = new Vector2(0f, 0.5f);
            labels.AddComponent<HorizontalLayoutGroup>().spacing = 10;
            labels.AddComponent<StackLayout>().fit = true;
            labels.AddComponent<BoxCollider2D>();
            labels.AddComponent<MouseEventsRetranslator>();
            labels.AddComponent<Animator>();

            GameObject racks = Ui.Node("Racks", go.transform, 0, -50, 1080, Templates.PageHeight);
            racks.AddComponent<HorizontalLayoutGroup>();
            racks.AddComponent<StackLayout>();
            racks.AddComponent<BoxCollider2D>();
            racks.AddComponent<MouseEventsRetranslator>();

            Categories categories = go.AddComponent<Categories>();
            categories.scene = scene;
            categories.labelsTransform = Ui.Rect(labels);
            categories.racksTransform = Ui.Rect(racks);
            return categories;
        }

        /// <summary>The My Works page: a vertical scroll of menu elements; its collider takes the taps.</summary>
        private static MyCategory MyWorksPage(Transform parent, CMenuScene scene)
        {
            GameObject go = Ui.Node("MyWorksPage", parent, 0, PageY, 1080, PageHeight);
            go.AddComponent<BoxCollider2D>();
            RectTransform content = Ui.ScrollColumn(go, "MyWorksContent", PageHeight);
            MyCategory category = go.AddComponent<MyCategory>();
            category.Content = content;
            category.scene = scene;
            return category;
        }

        /// <summary>The More Games page: a horizontal scroll of ad tiles with the page dots under it.</summary>
        private static MoreGames MoreGamesPage(Transform parent)
        {
            GameObject go = Ui.Node("MoreGamesPage", parent, 0, PageY, 1080, PageHeight);
            Ui.Text("MoreGamesTitle", go.transform, 0, 500, 900, 100, "More Games");

            GameObject view = Ui.Node("MoreGamesScroll", go.transform, 0, 200, 1080, 400);
            GameObject row = Ui.Node("MoreGamesContainer", view.transform, -540, 0, 0, 400);
            Ui.Rect(row).pivot = new Vector2(0f, 0.5f);
            StackLayout rowLayout = row.AddComponent<StackLayout>();
            rowLayout.fit = true;
            rowLayout.spacing = 15;
            ScrollRect scroll = Ui.Scroll(view, Ui.Rect(row), false);

            GameObject dots = Ui.Node("Pages", go.transform, 0, -60, 0, 30);
            StackLayout dotsLayout = dots.AddComponent<StackLayout>();
            dotsLayout.fit = true;
            dotsLayout.spacing = 20;

            CPagesBehaviour pages = go.AddComponent<CPagesBehaviour>();
            pages.Scroll = scroll;
            pages.ScrollContainer = Ui.Rect(row);
            pages.PagesContainer = Ui.Rect(dots);
            pages.PageItemSample = Templates.PageDot;
            pages.PageItems = new List<CPageItem>();

            MoreGames moreGames = go.AddComponent<MoreGames>();
            moreGames.container = Ui.Rect(row);
            moreGames.pages = pages;
            return moreGames;
        }

        /// <summary>The rating flow's three popups, hidden; their buttons call the rate manager; their colliders keep taps from the racks.</summary>
        private static CRateManager RateManager(Transform parent)
        {
            GameObject go = Ui.Node("RateManager", parent, 0, 0, 0, 0);
            CRateManager rate = go.AddComponent<CRateManager>();

            rate.doYouLikePopup = Popup(go.transform, "DoYouLikePopup", "Do you like the game?");
            Ui.Button("OfCourseButton", rate.doYouLikePopup.transform, -200, -150, 350, 120, "Of course!", rate.OnOfCourse);
            Ui.Button("NoButton", rate.doYouLikePopup.transform, 200, -150, 350, 120, "No", rate.OnNo);

            rate.likePopup = Popup(go.transform, "LikePopup", "Rate us in the store?");
            Ui.Button("GoToButton", rate.likePopup.transform, 0, -150, 500, 120, "Rate", rate.OnGoTo);

            rate.noPopup = Popup(go.transform, "NoPopup", "Tell us what to improve");
            Ui.Button("MailUsButton", rate.noPopup.transform, 0, -150, 500, 120, "Mail us", rate.OnMailUs);
            return rate;
        }

        private static CPopup Popup(Transform parent, string name, string title)
        {
            GameObject go = Ui.Node(name, parent, 0, 0, 900, 600);
            Ui.Image(go, "popup_background", Color.white);
            Ui.Text(name + "Title", go.transform, 0, 150, 800, 100, title);
            go.AddComponent<BoxCollider2D>();
            CPopup popup = go.AddComponent<CPopup>();
            popup.closeButton = Ui.Button(name + "Close", go.transform, 400, 250, 80, 80, "X", null);
            go.SetActive(false);
            return popup;
        }

        /// <summary>
        /// The subscription popup, active and shown by its Animator's "Open"/"Close" states. Each
        /// offer button calls its Handle… method (a persistent call, which Unity resolves even on
        /// non-public methods) and buys its product through its IAPButton, whose events reach the
        /// popup's Success… and OnSuccess/OnFail handlers.
        /// </summary>
        private static SubsucriptionUI Subscription(Transform parent)
        {
            GameObject go = Ui.Node("SubscriptionPopup", parent, 0, 0, 1000, 1500);
            Ui.Image(go, "subscription_background", Color.white);
            go.AddComponent<Animator>();
            go.AddComponent<CanvasGroup>();
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<OpenCloseClips>();
            SubsucriptionUI ui = go.AddComponent<SubsucriptionUI>();
            Transform t = go.transform;
            ui.closeButton = Ui.Button("SubscriptionClose", t, 450, 700, 80, 80, "X", null);
            ui.freeWeeklySupsctictionButton = Offer(ui, "FreeWeekButton", 400, "Free week", JalleraIAPManager.WeeklySubscriptionId, "HandleBuyWeekSubscription", ui.SuccessWeeklySubscription, out _);
            ui.weeklySupsctictionButton = Offer(ui, "WeekButton", 200, "Week", JalleraIAPManager.WeeklySubscriptionId, "HandleBuyWeekSubscription", ui.SuccessWeeklySubscription, out ui.WeeklySubsPrice);
            ui.monthlySupsctictionButton = Offer(ui, "MonthButton", 0, "Month", JalleraIAPManager.MonthlySubscriptionId, "HandleBuyMonthSubscription", ui.SuccessMonthlySubscription, out ui.MonthlySubsPrice);
            ui.yearSupsctictionButton = Offer(ui, "YearButton", -200, "Year", JalleraIAPManager.YearlySubscriptionId, "HandleBuyYearSubscription", ui.SuccessYearlySubscription, out ui.YearlySubsPrice);
            ui.RemoveAdsButton = Offer(ui, "RemoveAdsButton", -400, "Remove ads", JalleraIAPManager.RemoveAdsId, "HandlerRemoveAds", ui.SuccessRemoveAds, out ui.RemoveAdsPrice);
            ui.restorePurchasesButton = Ui.Button("RestoreButton", t, 0, -600, 800, 100, "Restore purchases", Persistent(ui, "HandleRestorePurchases"));
            ui.autoDescriptionText = Ui.Text("AutoDescription", t, 0, -700, 900, 80, string.Empty);
            return ui;
        }

        private static Button Offer(SubsucriptionUI ui, string name, float y, string label, string productId, string handler, UnityAction<Product> success, out Text price)
        {
            Button button = Ui.Button(name, ui.transform, 0, y, 800, 150, label, Persistent(ui, handler));
            price = Ui.Text(name + "Price", button.transform, 300, 0, 200, 100, string.Empty);
            IAPButton iap = button.gameObject.AddComponent<IAPButton>();
            iap.productId = productId;
            iap.priceText = price;
            iap.onPurchaseComplete.AddListener(success);
            iap.onPurchaseComplete.AddListener(ui.OnSuccess);
            iap.onPurchaseFailed.AddListener(ui.OnFail);
            return button;
        }

        /// <summary>A scene listener on a method of the target found by name, public or not.</summary>
        private static UnityAction Persistent(Object target, string method)
        {
            return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method);
        }
    }

    /// <summary>
    /// The popup's animation clips: the "Open" state shows it (CanvasGroup visible, interactable,
    /// taking taps; its collider keeps them from the scene under it), any other state or none hides it.
    /// </summary>
    public class OpenCloseClips : MonoBehaviour
    {
        protected void Update()
        {
            bool open = GetComponent<Animator>().PlayedState == "Open";
            CanvasGroup group = GetComponent<CanvasGroup>();
            group.alpha = open ? 1f : 0f;
            group.interactable = open;
            group.blocksRaycasts = open;
            GetComponent<BoxCollider2D>().enabled = open;
        }
    }
}
