using System;
using ArtColoringBook.Assets;
using ArtColoringBook.Coloring;
using ArtColoringBook.JSON;
using ArtColoringBook.Utils;
using UnityEngine;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// The one object kept across scenes: holds the services the scene set on it, the signed-in
    /// user and the player data in PlayerPrefs, and routes cried events to analytics and ads.
    /// </summary>
    public class CController : MonoBehaviour
    {
        protected const string UserKey = "User";
        protected const string FinishedKey = "ImagesFinished";
        protected const string RatedKey = "Rated";
        protected const string CustomPalettesKey = "CustomPalettes";

        public static CController Instance { get; private set; }

        public static bool IsAmazon = false;

        public Stock stock;
        public Courier courier;
        public ServerBehavoir server;
        public CSceneManager sceneManager;
        public JalleraIAPManager billing;
        public CSocial social;

        public CData data;

        /// <summary>
        /// Set by Login; null before it.
        /// </summary>
        public CUser User { get; private set; }

        /// <summary>
        /// The first instance stays for the whole run; a later one, as when its scene loads
        /// again, destroys its own object.
        /// </summary>
        protected void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            data = new CData();
            CEventCrier.OnCry += OnCry;
        }

        protected void OnDestroy()
        {
            if (Instance == this)
            {
                CEventCrier.OnCry -= OnCry;
                Instance = null;
            }
        }

        /// <summary>
        /// The saved user, or null when none was saved or it cannot be read.
        /// </summary>
        public CUser TryRetrieveUser()
        {
            return ReadSaved<CUser>(UserKey);
        }

        /// <summary>
        /// The object saved as JSON in PlayerPrefs under the key, or null when none was saved or
        /// it cannot be read.
        /// </summary>
        internal static T ReadSaved<T>(string key) where T : class
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return null;
            }

            try
            {
                return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key));
            }
            catch (ArgumentException e)
            {
                Debug.Log("CController: unreadable " + key + ": " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Makes the user current and saves it; the app open is logged as a first open when no
        /// user had been saved before.
        /// </summary>
        public void Login(CUser user)
        {
            bool isNew = !PlayerPrefs.HasKey(UserKey);

            User = user;
            PlayerPrefs.SetString(UserKey, JsonUtility.ToJson(user));
            PlayerPrefs.Save();

            if (FireBaseDude.Instance != null)
            {
                if (isNew)
                {
                    FireBaseDude.Instance.LogFirstOpen();
                }
                else
                {
                    FireBaseDude.Instance.LogOpen();
                }
            }
        }

        /// <summary>
        /// Counts one more image the player has left finished or shared.
        /// </summary>
        public void RememberImageFinished()
        {
            PlayerPrefs.SetInt(FinishedKey, PlayerPrefs.GetInt(FinishedKey, 0) + 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Remembers that the player answered the rating question, so it is not asked again.
        /// </summary>
        public void Rated()
        {
            PlayerPrefs.SetInt(RatedKey, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// True when the menu should ask for a rating: an image has been finished and the player
        /// has not answered yet.
        /// </summary>
        public bool IsTimeToRate()
        {
            return PlayerPrefs.GetInt(FinishedKey, 0) > 0 && PlayerPrefs.GetInt(RatedKey, 0) == 0;
        }

        /// <summary>
        /// Never null, and its palettes never null.
        /// </summary>
        public CustomPalettes GetCustomPalettes()
        {
            CustomPalettes palettes = ReadSaved<CustomPalettes>(CustomPalettesKey) ?? new CustomPalettes();
            if (palettes.palettes == null)
            {
                palettes.palettes = new CustomPalette[0];
            }
            return palettes;
        }

        public void SaveCustomPalettes(CustomPalettes palettes)
        {
            PlayerPrefs.SetString(CustomPalettesKey, JsonUtility.ToJson(palettes));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Sends cried events on to analytics (FireBaseDude) and ads (AdsManager); the banner shows
        /// while the coloring or share scene is open.
        /// </summary>
        protected void OnCry(object sender, CCryEvents e, object arg)
        {
            FireBaseDude analytics = FireBaseDude.Instance;
            AdsManager ads = AdsManager.Instance;

            switch (e)
            {
                case CCryEvents.ImageOpen:
                    if (analytics != null) analytics.LogImageOpened(GetSketchId(arg));
                    break;
                case CCryEvents.ImageClose:
                    if (analytics != null) analytics.LogImageClosed(GetSketchId(arg));
                    break;
                case CCryEvents.ResultShared:
                    if (analytics != null) analytics.LogShare(string.Empty + arg);
                    break;
                case CCryEvents.SubscriptionWeekClick:
                    if (analytics != null) analytics.LogWeeklySubClick();
                    break;
                case CCryEvents.SubscriptionMonthClick:
                    if (analytics != null) analytics.LogMonthlySubClick();
                    break;
                case CCryEvents.SubscriptionYearClick:
                    if (analytics != null) analytics.LogYearlySubClick();
                    break;
                case CCryEvents.AdsRemovedClick:
                    if (analytics != null) analytics.LogRemoveAdsClick();
                    break;
                case CCryEvents.SceneOpen:
                    if (ads != null && IsBannerScene(arg)) ads.ShowBanner();
                    break;
                case CCryEvents.SceneClosed:
                    if (ads != null && IsBannerScene(arg)) ads.HideBanner();
                    break;
                case CCryEvents.LeavingToMenuFromColoring:
                    if (ads != null) ads.ShowInterstitialAd();
                    break;
            }
        }

        /// <summary>
        /// The image events carry the coloring scene's Illustration.
        /// </summary>
        protected string GetSketchId(object arg)
        {
            Illustration illustration = arg as Illustration;
            if (illustration == null || illustration.sketch == null)
            {
                return null;
            }
            return string.Empty + illustration.sketch.id;
        }

        protected bool IsBannerScene(object arg)
        {
            return arg is Scenes && ((Scenes)arg == Scenes.Coloring || (Scenes)arg == Scenes.Share);
        }
    }
}
