using System.Collections;
using ArtColoringBook.Core;
using ArtColoringBook.JSON;
using ArtColoringBook.Menu.Popups;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using UnityEngine;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// The menu scene: loads the library into the categories, the ads into the top carousel,
    /// wires the control panel, and opens a tapped sketch in the coloring scene.
    /// </summary>
    public class CMenuScene : CSceneController
    {
        public Categories categories;
        public CTopAdController topAds;
        public CControlPanel controlPanel;
        public CRateManager rateManager;
        public SubsucriptionUI subscription;
        public string instagramUrl = "https://www.instagram.com/";

        protected bool loadingImage = false;

        public override Scenes GetName()
        {
            return Scenes.Menu;
        }

        /// <summary>
        /// Takes the user's library, else the server's categories with the backup's opened sketches
        /// (saved as the new backup), else the backup; then builds and shows the categories and
        /// wires the panel.
        /// </summary>
        public override IEnumerator OnLoading()
        {
            CUser user = CController.Instance.User;
            if (user.GetLibrary() == null)
            {
                yield return StartCoroutine(LoadingLibrary());
            }

            Library library = user.GetLibrary();
            if (library != null && library.categories != null && library.categories.Length > 0)
            {
                categories.Load(library);
                categories.Launch();
            }
            else
            {
                Debug.Log("CMenuScene: no categories to show.");
            }

            controlPanel.OnPremiumClick += OpenPremium;
            controlPanel.OnRateUsClick += rateManager.RateUs;
            controlPanel.OnInstagramClick += OpenInstagram;
            controlPanel.OnSoundClick += ToggleSound;
            subscription.onSuccessPurchase += OnSubscribed;
        }

        public override void OnLoaded()
        {
            StartCoroutine(LoadingAds());
            if (CController.Instance.IsTimeToRate())
            {
                rateManager.RateUs();
            }
            CEventCrier.Cry(this, CCryEvents.SceneOpen, GetName());
        }

        public override IEnumerator OnUnloading()
        {
            StopAllCoroutines();
            if (categories.instance != null)
            {
                categories.Stop();
            }
            CEventCrier.Cry(this, CCryEvents.SceneClosed, GetName());
            yield break;
        }

        protected IEnumerator LoadingLibrary()
        {
            ServerBehavoir server = CController.Instance.server;
            Courier courier = CController.Instance.courier;
            yield return StartCoroutine(courier.LoadingLibraryBackup());
            Library library = courier.RetrieveLibrary();

            yield return StartCoroutine(server.RequestingCategories());
            CategoriesResponse response = server.RetrieveCategoriesResponse();
            if (response != null && response.results != null && response.results.Length > 0)
            {
                Library backup = library;
                library = new Library();
                library.categories = response.results;
                library.opened = backup == null ? null : backup.opened;
                yield return StartCoroutine(courier.Saving(library));
            }

            CController.Instance.User.SetLibrary(library);
        }

        /// <summary>
        /// Puts the server's ads into the top carousel and starts it sliding; the request runs on
        /// the server so leaving the menu cannot leave the server busy.
        /// </summary>
        protected IEnumerator LoadingAds()
        {
            ServerBehavoir server = CController.Instance.server;
            yield return server.StartCoroutine(server.RequestingAds());
            AdsResponse response = server.RetrieveAdsResponse();
            if (response == null || response.ads == null)
            {
                yield break;
            }
            foreach (AdsResponse.Ads.Ad ad in response.ads)
            {
                topAds.CreateAd(ad);
            }
            topAds.SetSliding(true);
        }

        /// <summary>
        /// A premium sketch for a player without a subscription opens the subscription popup,
        /// which opens the sketch on success; any other sketch opens at once.
        /// </summary>
        public void OnImageClick(PreviewItem sender, Sketch sketch)
        {
            if (sketch.premium && !CController.Instance.billing.IsSubscribed)
            {
                subscription.Setup(sender, sketch);
                subscription.Open();
                return;
            }
            OpenImage(sketch);
        }

        /// <summary>
        /// Selects the sketch, keeps it among the library's opened ones (saving the backup when it
        /// is new there), tells the server it was viewed and loads the coloring scene; only the
        /// first call counts.
        /// </summary>
        protected void OpenImage(Sketch sketch)
        {
            if (loadingImage)
            {
                return;
            }
            loadingImage = true;

            CController.Instance.User.SetSelected(sketch.id);
            Library library = CController.Instance.User.GetLibrary();
            if (library.AddOpened(sketch))
            {
                Courier courier = CController.Instance.courier;
                courier.StartCoroutine(courier.Saving(library));
            }
            ServerBehavoir server = CController.Instance.server;
            server.StartCoroutine(server.SendViewed(sketch.id));
            CController.Instance.sceneManager.LoadColoring();
        }

        protected void OnSubscribed(CPopup sender, PreviewItem preview, Sketch image)
        {
            if (image != null)
            {
                OpenImage(image);
            }
        }

        protected void OpenPremium()
        {
            subscription.Setup(null, null);
            subscription.Open();
        }

        protected void OpenInstagram()
        {
            Application.OpenURL(instagramUrl);
        }

        protected void ToggleSound()
        {
            SoundManager.Instance.ToggleSound();
            controlPanel.UpdateSoundButton();
        }
    }
}
