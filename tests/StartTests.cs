/*
 * Boots the player's Login scene on a fresh data folder against the shared backend and follows
 * sign-in, library pages, tabs, My Works and the top ads. The checks read components found by
 * object name and the text printed while commands or frames run. Boot can boot again on an
 * existing folder, or on another server address, so a test can restart with saved data or with no
 * server answering. Pages lists the Category pages under Racks, and Shown keeps only previews
 * whose image has arrived. OpenMenu uses both to wait until nine images show on the first page.
 */
using System.IO;
using System.Linq;
using ArtColoringBook.Core;
using ArtColoringBook.Menu;
using ArtColoringBook.Utils;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Category = ArtColoringBook.Menu.Category;

namespace ArtColoringBook.Tests
{
    /// <summary>
    /// The start's jobs through the Login and Menu scenes as the player builds them,
    /// against the backend stand-in and its data (stubs/Server/data/catalog.json).
    /// </summary>
    public class StartTests : IClassFixture<Backend>
    {
        private readonly Backend backend;

        public StartTests(Backend backend)
        {
            this.backend = backend;
        }

        private string Boot(string dir, string server = null)
        {
            // With no server given, the class fixture's Base address is used.
            Game.Boot(dir, server ?? backend.Base);
            // Returns what Start("Login") printed, so callers can look for the sign-in events.
            return Commands.Capture(() => Game.Start("Login"));
        }

        private static Category[] Pages()
        {
            // In hierarchy order, so index 0 is the Shapes page and index 3 the Popular page.
            return Runtime.Find("Racks").GetComponentsInChildren<Category>();
        }

        /// <summary>Ids of the previews on the page whose image has arrived, in cell order.</summary>
        private static int[] Shown(Component page)
        {
            // A cell counts only once its texture has arrived, so waits on these ids also wait for
            // the image downloads.
            return page.GetComponentsInChildren<PreviewItem>().Where(p => p.image.texture != null).Select(p => p.info.id).ToArray();
        }

        /// <summary>Signs in as a guest on a fresh data folder and waits for the first page's previews.</summary>
        private string OpenMenu()
        {
            string dir = TestKit.FreshEngine();
            Boot(dir);
            Commands.Run("click GuestButton");
            // Racks is checked first because Pages() would throw before the menu exists; nine
            // previews is one server page.
            Play.Until(() => Runtime.Find("Racks") != null && Pages().Length > 0 && Shown(Pages()[0]).Length == 9, "the first page's previews");
            return dir;
        }

        [Fact]
        public void Splash_AfterTwoSeconds_SignsInANewGuest_AndASecondBootFindsTheSavedUser()
        {
            string dir = TestKit.FreshEngine();
            Boot(dir);

            // Start ran 0.1 s; the splash holds until 2 s.
            string early = Commands.Run("wait 1.8");
            Assert.DoesNotContain("First_Open", early);
            Assert.Equal("Login\n", Commands.Run("scene"));

            // Start ran 0.1 s, so 0.1 + 1.8 = 1.9 s is still before the 2 s hold, and another 0.3
            // s reaches 2.2 s, past it.
            string signIn = Commands.Run("wait 0.3");
            Assert.Contains("Firebase: event First_Open", signIn);
            Play.Until(() => Runtime.Find("MenuScene") != null && Runtime.Find("LoginScene") == null, "the menu scene");
            Assert.NotNull(CController.Instance.User);

            // The second boot uses the same folder, so the user saved by the first sign-in is
            // found: App_Open, not First_Open.
            Boot(dir);
            string again = Commands.Run("wait 2.2");
            Assert.Contains("Firebase: event App_Open", again);
            Assert.DoesNotContain("First_Open", again);
        }

        [Fact]
        public void GuestButton_SignsInAtOnce()
        {
            Boot(TestKit.FreshEngine());

            string text = Commands.Run("click GuestButton");

            Assert.Contains("Firebase: event First_Open", text);
            Play.Until(() => Runtime.Find("MenuScene") != null, "the menu scene");
            // Signing in by the button well under a second shows it skips the 2 s splash hold.
            Assert.True(Time.time < 1f, "signed in at " + Time.time + " s");
        }

        [Fact]
        public void Library_ShowsTheServersCategoriesAsPages_PagesBySwipeAndLabel_AndLoadsMoreAtThePageEnd()
        {
            OpenMenu();

            Label[] labels = Runtime.Find("Labels").GetComponentsInChildren<Label>();
            Assert.Equal(new[] { "Shapes", "Patterns", "Mandalas", "Popular" }, labels.Select(l => l.label.text));
            // Only Mandalas shows its premium mark.
            Assert.Equal(new[] { false, false, true, false }, labels.Select(l => l.premium.gameObject.activeSelf));

            // Shapes (ids 1-11) newest first, 9 to a server page, two previews to a menu element.
            Category shapes = Pages()[0];
            Assert.Equal(new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3 }, Shown(shapes));
            // Nine previews two to an element make ceil(9 / 2) = 5 elements.
            Assert.Equal(5, shapes.GetComponentsInChildren<MenuElement>().Length);
            // Each preview sits two levels below its MenuElement.
            Assert.All(shapes.GetComponentsInChildren<PreviewItem>(), p => Assert.NotNull(p.transform.parent.parent.GetComponent<MenuElement>()));

            // Scrolling the rack's content to 0, 0 reaches the page end, which asks for the next
            // server page; its ids 2 and 1 are added after the first nine.
            Commands.Run("scroll Category(Clone) 0 0");
            Play.Until(() => Shown(shapes).Length == 11, "the second server page of Shapes");
            Assert.Equal(new[] { 2, 1 }, Shown(shapes).Skip(9));

            // A leftward swipe on the rack goes to Patterns (12-14); leaving Shapes clears it.
            Commands.Run("drag 900 700 200 700 5");
            Play.Until(() => Shown(Pages()[1]).Length == 3, "the Patterns page");
            Assert.Equal(new[] { 14, 13, 12 }, Shown(Pages()[1]));
            Assert.Empty(shapes.GetComponentsInChildren<PreviewItem>());

            // The Popular label: a filter category, requested by its code, most viewed first.
            string text = Commands.Run("tapon Label(Clone)#3");
            text += Play.Until(() => Shown(Pages()[3]).Length == 9, "the Popular page");
            // The Popular page's request carries its ordering code, and the ids come back in the
            // server's most-viewed order, not by id.
            Assert.Contains("Loading:?ordering=-views", text);
            Assert.Equal(new[] { 5, 14, 10, 7, 12, 2, 16, 9, 13 }, Shown(Pages()[3]));
        }

        [Fact]
        public void Library_WithTheServerStopped_ShowsTheSavedBackup()
        {
            string dir = OpenMenu();

            // FreePort gives a port nothing listens on, so every request fails; the labels can
            // only come from the backup the first OpenMenu saved in this folder.
            Boot(dir, "http://127.0.0.1:" + Backend.FreePort());
            Commands.Run("click GuestButton");

            Play.Until(() => Runtime.Find("Labels") != null && Runtime.Find("Labels").GetComponentsInChildren<Label>().Length == 4, "the backup's labels");
            Label[] labels = Runtime.Find("Labels").GetComponentsInChildren<Label>();
            Assert.Equal(new[] { "Shapes", "Patterns", "Mandalas", "Popular" }, labels.Select(l => l.label.text));
        }

        [Fact]
        public void Tabs_ShowOneAtATime_WithTheirContent_AndInviteReachesFacebook()
        {
            string dir = OpenMenu();
            // The open tab's own button is disabled; switching tabs disables the new one and
            // enables the others again.
            Assert.False(Play.Get<Button>("Tab_Library").interactable);

            Commands.Run("click Tab_MyWorks");
            Assert.Null(Runtime.Find("Library"));
            Assert.Empty(Runtime.Find("MyWorksContent").GetComponentsInChildren<PreviewItem>());
            Assert.False(Play.Get<Button>("Tab_MyWorks").interactable);
            Assert.True(Play.Get<Button>("Tab_Library").interactable);

            string moreGames = Commands.Run("click Tab_MoreGames");
            Assert.Contains("AdMobManager: show native ad", moreGames);
            Assert.False(Play.Get<Button>("Tab_MoreGames").interactable);
            // Waits both for three ad images and for the page dots, which are built from the
            // scroll sizes below.
            Play.Until(() => Runtime.Find("MoreGamesContainer").GetComponentsInChildren<AdElement>().Count(a => a.adImg.texture != null) == 3
                && Runtime.Find("Pages").GetComponentsInChildren<CPageItem>().Length > 0, "the ads and page dots");
            // 3 tiles of 800 with 15 between in a 1080 view: 1080 / (2430 - 1080) = 0.8 of the range
            // a view, ceil(1 / 0.8) = 2 steps, 3 dots; the first one glows.
            CPageItem[] dots = Runtime.Find("Pages").GetComponentsInChildren<CPageItem>();
            Assert.Equal(new[] { true, false, false }, dots.Select(d => d.Image.enabled));

            Assert.Contains("Facebook: app request", Commands.Run("click Tab_Invite"));

            // A sketch counts as started once its progress image exists; My Works shows it then.
            Texture2D progress = new Texture2D(2, 2);
            File.WriteAllBytes(Path.Combine(dir, "11_progress.png"), progress.EncodeToPNG());
            // The tab is opened again after the file is written, so its list is built with
            // 11_progress.png present.
            Commands.Run("click Tab_MyWorks");
            Play.Until(() => Shown(Runtime.Find("MyWorksContent").transform).SequenceEqual(new[] { 11 }), "the started sketch in My Works");
        }

        [Fact]
        public void MyWorks_AfterARestart_ListsASketchStartedOnAPageNotLoaded_AndOpensItWithItsFill()
        {
            string dir = OpenMenu();
            Commands.Run("drag 900 700 200 700 5");
            Play.Until(() => Shown(Pages()[1]).Length == 3, "the Patterns page");
            Play.Wait(Play.Press("Preview_14"), "Coloring");
            // A tap at 540, 1150 on the colouring screen fills an area, and the fill is saved as
            // 14_progress.png.
            Commands.Run("tap 540 1150");
            Play.Until(() => File.Exists(Path.Combine(dir, "14_progress.png")), "the progress of sketch 14");
            // The filled pixels are kept to compare with the picture reopened after the restart.
            Color[] coloured = ((Texture2D)Play.Get<RawImage>("Target").texture).GetPixels();

            Boot(dir);
            Play.Until(() => Runtime.Find("Racks") != null && Pages().Length > 0 && Shown(Pages()[0]).Length == 9, "the first page after the restart");
            // After the restart, only the first page has loaded, so Patterns has no image list; My
            // Works must still find sketch 14 from its progress file.
            Assert.Null(CController.Instance.User.GetLibrary().categories[1].images);
            Commands.Run("click Tab_MyWorks");
            Play.Until(() => Shown(Runtime.Find("MyWorksContent").transform).SequenceEqual(new[] { 14 }), "sketch 14 in My Works");
            Play.Wait(Play.Press("Preview_14"), "Coloring");
            Assert.Equal(14, CController.Instance.User.GetSelected());
            // The reopened target matches the filled pixels, so the saved fill was loaded, not a
            // blank sketch.
            Assert.Equal(coloured, ((Texture2D)Play.Get<RawImage>("Target").texture).GetPixels());
        }

        [Fact]
        public void TopAds_SlideToTheNextAd_AndATapOpensItsUrl()
        {
            OpenMenu();
            RectTransform row = Play.Get<RectTransform>("TopAdsContainer");
            // The slide is checked only after all three ad images have arrived.
            Play.Until(() => row.GetComponentsInChildren<AdElement>().Count(a => a.adImg.texture != null) == 3, "the top ads");

            // The row starts on the first ad; sliding moves it one ad width (1080) left.
            Play.Until(() => row.anchoredPosition.x == -1080f, "the slide to the second ad");

            // After the slide the second ad shows, so a tap opens the second ad's address.
            Assert.Contains("OpenURL: https://example.com/games/2", Commands.Run("tapon TopAds"));
        }
    }
}
