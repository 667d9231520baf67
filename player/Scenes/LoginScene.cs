/*
 * Builds the Login scene's objects in code, and with them the CController hierarchy of services.
 * Build lays out the background, title, two sign-in buttons and the splash under one scene root.
 * It hands the buttons and the splash's CanvasGroup to the CLoginController, then calls
 * BuildController with the same server base. BuildController gives each service its own child
 * node, derives the server URLs from that base, and fills Stock's templates before assigning it to
 * the controller.
 */
using ArtColoringBook.Assets;
using ArtColoringBook.Core;
using ArtColoringBook.Login;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The Login scene: the splash with the sign-in buttons, and the persistent CController object
    /// with the game's services (kept across scenes by DontDestroyOnLoad).
    /// </summary>
    public static class LoginScene
    {
        /// <summary>
        /// Each call also builds a new CController hierarchy through BuildController, so two calls
        /// leave two.
        /// </summary>
        public static void Build(string serverBase)
        {
            GameObject root = Ui.SceneRoot("LoginScene", null).gameObject;
            CLoginController login = root.AddComponent<CLoginController>();

            Ui.Image(Ui.Node("Background", root.transform, 0, 0, 1080, 1920), "login_background", Color.white);
            Ui.Text("Title", root.transform, 0, 400, 900, 150, "Colouring Book");
            // The guest button calls login.OnGuestLogin; the Facebook button gets no listener
            // here.
            login.guestLoginBtn = Ui.Button("GuestButton", root.transform, 0, -300, 700, 150, "Play as guest", login.OnGuestLogin);
            login.fbLoginBtn = Ui.Button("FacebookButton", root.transform, 0, -500, 700, 150, "Log in with Facebook", null);

            // The splash covers the buttons while it shows.
            GameObject splash = Ui.Node("Splash", root.transform, 0, 0, 1080, 1920);
            Ui.Image(splash, "splash", Color.white);
            Ui.Text("SplashTitle", splash.transform, 0, 0, 900, 150, "Colouring Book");
            // The splash is added after the buttons, so as a later sibling it draws over them; the
            // login controller holds its CanvasGroup through veil.
            login.veil = splash.AddComponent<CanvasGroup>();

            BuildController(serverBase);
        }

        /// <summary>The scene's camera, tagged MainCamera.</summary>
        public static Camera MainCamera()
        {
            GameObject go = new GameObject("Main Camera");
            // The MainCamera tag is what Camera.main looks up.
            go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        /// <summary>
        /// The persistent root "CController" and its services, one child each; the server URLs
        /// point at <paramref name="serverBase"/>.
        /// </summary>
        public static GameObject BuildController(string serverBase)
        {
            GameObject root = new GameObject("CController");
            CController controller = root.AddComponent<CController>();

            controller.courier = Child(root, "Courier").AddComponent<Courier>();

            ServerBehavoir server = Child(root, "Server").AddComponent<ServerBehavoir>();
            // Each URL is serverBase with a fixed path appended as is: a base B gives B +
            // "/api/resources/categories/" and so on.
            server.categoriesUrl = serverBase + "/api/resources/categories/";
            server.imagesUrl = serverBase + "/api/resources/images/";
            server.adsUrl = serverBase + "/api/ads/";
            server.viewedUrl = serverBase + "/api/resources/image/view/";
            controller.server = server;

            controller.sceneManager = Child(root, "SceneManager").AddComponent<CSceneManager>();

            Stock stock = Child(root, "Stock").AddComponent<Stock>();
            // Templates.BuildMenu and PaletteTemplates.Build fill the Stock's template fields
            // before the controller gets it.
            Templates.BuildMenu(stock);
            PaletteTemplates.Build(stock);
            controller.stock = stock;

            controller.social = Child(root, "Social").AddComponent<CSocial>();

            AdsManager ads = Child(root, "Ads").AddComponent<AdsManager>();
            // Only the Android AdMob ids are set here, with native ads enabled; the Chartboost
            // settings keep their defaults.
            ads.admobSettings = new AdmobAds
            {
                androidAppId = "ca-app-pub-0000000000000000~0000000001",
                androidBannerId = "ca-app-pub-0000000000000000/0000000002",
                androidInterstitialAdId = "ca-app-pub-0000000000000000/0000000003",
                androidNativeAdExpressId = "ca-app-pub-0000000000000000/0000000004",
                androidRewardedVideoId = "ca-app-pub-0000000000000000/0000000005",
                enableNativeAds = true
            };
            ads.cbSettings = new ChartboostAds();

            // FireBase, Sound and Monetization, like Ads, exist only as children in the hierarchy;
            // no controller field refers to them.
            Child(root, "FireBase").AddComponent<FireBaseDude>();
            Child(root, "Sound").AddComponent<SoundManager>();
            controller.billing = Child(root, "Billing").AddComponent<JalleraIAPManager>();
            Child(root, "Monetization").AddComponent<JalleraMonatization>();
            return root;
        }

        /// <summary>
        /// A zero-size node under parent that holds one service component.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            return Ui.Node(name, parent.transform, 0, 0, 0, 0);
        }
    }
}
