/*
 * Drives the share scene through the player and checks its jobs and picture rules. ToShare starts
 * on a fresh data folder, signs in as a guest, opens sketch 11, optionally colours an area, then
 * clicks Share and waits for the Share scene. Scene and Target read live components by object
 * name, and AssertStamped compares sampled pixels of the shown picture with a PNG that colouring
 * saved. The last two tests skip the player: they put a CShareScene on a bare GameObject and call
 * MarkTexture directly and the non-public SetImage through reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ArtColoringBook.Core;
using ArtColoringBook.Menu.Popups;
using ArtColoringBook.Share;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ArtColoringBook.Tests
{
    /// <summary>The share scene's jobs from colouring, and its picture rules.</summary>
    public class ShareTests : IClassFixture<Backend>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and passes it to the constructor; Play.Menu
        /// boots against its Base address.
        /// </summary>
        private readonly Backend backend;

        public ShareTests(Backend backend)
        {
            this.backend = backend;
        }

        /// <summary>Opens sketch 11, colours an area when asked, and shares; returns the data folder.</summary>
        private string ToShare(bool colour)
        {
            // FreshEngine must run before Play.Menu, because it resets the engine's global state
            // and sets the data folder that the boot then uses.
            string dir = TestKit.FreshEngine();
            Play.Menu(backend, dir);
            Play.Colour(11);
            // With colour, the tap writes 11_progress.png and the share picture comes from it;
            // without it, the tests compare against 11.png instead.
            if (colour)
            {
                Commands.Run("tapon Illustration");
            }
            // Returns only after the load line for Share has printed, plus a further 0.1 s wait,
            // so the scene's components exist.
            Play.Go("click ShareButton", "Share");
            return dir;
        }

        private static CShareScene Scene()
        {
            return Play.Get<CShareScene>("ShareScene");
        }

        private static Color[] Target()
        {
            return ((Texture2D)Play.Get<RawImage>("Target").texture).GetPixels();
        }

        /// <summary>128x128: the grey (alpha 0.5) watermark, 19 rows (15%) by 38 (2:1), at x 85..122, y 5..23, over white where not opaque.</summary>
        private static void AssertStamped(Texture2D expected)
        {
            Texture2D picture = (Texture2D)Scene().image.texture;
            Assert.Equal(new[] { 128, 128 }, new[] { picture.width, picture.height });
            // The samples are the box's two corners and its centre, one pixel past each of its
            // four edges, and the picture centre, which must all stay unchanged.
            foreach ((int x, int y) in new[] { (85, 5), (122, 23), (100, 14), (84, 5), (123, 10), (100, 4), (100, 24), (64, 64) })
            {
                Color under = expected.GetPixel(x, y);
                // A pixel that is not fully opaque is taken as white under the stamp, so a clear
                // pixel becomes white there.
                Color bg = under.a < 1f ? Color.white : under;
                bool inside = x >= 85 && x <= 122 && y >= 5 && y <= 23;
                // Grey 0.5 at alpha 0.5 gives 0.5·0.5 + bg·0.5 = 0.25 + bg/2, so white comes out
                // as 0.75; the tolerance is one 8-bit step.
                TestKit.SameColor(inside ? new Color(0.25f + bg.r / 2, 0.25f + bg.g / 2, 0.25f + bg.b / 2, 1f) : under, picture.GetPixel(x, y), 1f / 255);
            }
        }

        [Fact]
        public void Share_FromColouring_ShowsTheSavedProgressStamped()
        {
            string dir = ToShare(true);

            AssertStamped(Play.Png(Path.Combine(dir, "11_progress.png")));
            // The shot command reports the size it captured, so the shown Picture must also be
            // 128x128.
            Assert.Contains("(128x128)", Commands.Run("shot Picture " + Path.Combine(dir, "shot.png")));
        }

        [Fact]
        public void ShareButtons_AskTheHashtag_AddCopiesIt_CloseCopiesNone_WriteAPng_NotifyDone()
        {
            string dir = ToShare(false);
            AssertStamped(Play.Png(Path.Combine(dir, "11.png")));

            Animator notifier = Scene().notifier;
            string[] buttons = { "ShareButton", "FacebookButton", "InstagramButton", "WhatsAppButton" };
            // Even rounds (Share, Instagram) answer Add and odd rounds (Facebook, WhatsApp) answer
            // Close; each round must write the next numbered file, Share1.png to Share4.png.
            for (int i = 0; i < buttons.Length; i++)
            {
                // Clears Done from the previous round, so the wait below can only be met by this
                // button's own job.
                notifier.ResetTrigger("Done");
                // The clipboard starts each round as "stale", so the final check proves what the
                // answer left: the hashtag after Add, an empty text after Close.
                UniClipboard.SetText("stale");
                Commands.Run("click " + buttons[i]);
                Commands.Run("wait 1");
                // After a second with the popup still open, Done must still be unset: the job
                // waits for the hashtag answer.
                Assert.False(notifier.GetBool("Done"));
                Assert.Contains("clicked Hashtag", Commands.Run(i % 2 == 0 ? "click HashtagAddButton" : "click HashtagCloseButton"));
                // Also waits for the loading animator's Open to fall, so the next round starts
                // with loading closed.
                Play.Until(() => notifier.GetBool("Done") && !Scene().loading.GetBool("Open"), "Done after " + buttons[i]);
                Assert.True(File.Exists(Path.Combine(dir, "Shared", "Share" + (i + 1) + ".png")), buttons[i]);
                Assert.Equal(i % 2 == 0 ? "#ColouringBook" : string.Empty, UniClipboard.GetText());
            }
        }

        [Fact]
        public void Download_SavesToTheGallery_OrFailsWhenItCannotWrite()
        {
            string dir = ToShare(false);
            Animator notifier = Scene().notifier;

            Commands.Run("click DownloadButton");
            Play.Until(() => notifier.GetBool("Saved"), "Saved");
            Assert.True(File.Exists(Path.Combine(dir, "Gallery", "Image1.png")));

            // Putting a file where the Gallery folder goes makes the next save unable to write.
            Directory.Delete(Path.Combine(dir, "Gallery"), true);
            File.WriteAllText(Path.Combine(dir, "Gallery"), "a file where the folder goes");
            // Clears the first save's Saved, so the check below is about the second click only.
            notifier.ResetTrigger("Saved");
            Commands.Run("click DownloadButton");
            Play.Until(() => notifier.GetBool("Failed"), "Failed");
            Assert.False(notifier.GetBool("Saved"));
        }

        [Fact]
        public void Back_ReturnsToColouringAsItWas_Done_RemembersTheImage_FirstPressOnly()
        {
            Play.Menu(backend, TestKit.FreshEngine());
            Play.Colour(11);
            Color[] blank = Target();
            Commands.Run("tapon Illustration");
            Color[] coloured = Target();
            // The tap must change the target's pixels, or the later equality would not show that
            // colouring was kept.
            Assert.NotEqual(blank, coloured);

            Play.Go("click ShareButton", "Share");
            // Both clicks run before any wait, so the second lands while the first one's load is
            // pending; the loaded scene shows which press won.
            string text = Play.Wait(Commands.Run("click BackButton") + Commands.Run("click DoneButton"), "Coloring");
            Assert.DoesNotContain("Loading Menu", text);
            Assert.Equal(coloured, Target());
            // With Back first, the Done that follows is ignored, so it leaves IsTimeToRate false.
            Assert.False(CController.Instance.IsTimeToRate());

            Play.Go("click ShareButton", "Share");
            // With Done first, the Back after it is ignored and Done leads to the menu, leaving
            // IsTimeToRate true.
            text = Play.Wait(Commands.Run("click DoneButton") + Commands.Run("click BackButton"), "Menu");
            Assert.DoesNotContain("Loading Coloring", text);
            Assert.True(CController.Instance.IsTimeToRate());
        }

        [Fact]
        public void HashtagPopup_AddGivesTheHashtag_CloseCancels_BothClearedAfterClosing()
        {
            ToShare(false);
            HashtagPopup popup = Scene().hashtag;
            string added = null;
            int cancels = 0;

            popup.Setup(h => added = h, () => cancels++);
            popup.Open();
            Game.Frames(1);
            Commands.Run("click HashtagAddButton");
            Assert.Equal("#ColouringBook", added);
            Assert.False(popup.gameObject.activeSelf);
            popup.Open();
            // Add cleared both callbacks, so this Close counts no cancel.
            Commands.Run("click HashtagCloseButton");
            Assert.Equal(0, cancels);

            added = null;
            popup.Setup(h => added = h, () => cancels++);
            // With new callbacks, only the first Close calls back; the second Close and the Add
            // find the callbacks gone, so cancels is 1 and added stays null.
            foreach (string button in new[] { "HashtagCloseButton", "HashtagCloseButton", "HashtagAddButton" })
            {
                popup.Open();
                Commands.Run("click " + button);
            }
            Assert.Equal(1, cancels);
            Assert.Null(added);
        }

        /// <summary>200x100: the watermark is 15 rows (15%) by 30 (its 2:1) at x 165..194, y 5..19.</summary>
        [Fact]
        public void MarkTexture_BlendsTheWatermarkInPlace_BottomRight_LeavingTheAsset()
        {
            // Height 15% of 100 is 15 rows, and the watermark's 20:10 shape gives 30 columns; the
            // box ends 5 pixels from the right edge, so 200 − 5 − 30 = 165 to 194.
            TestKit.FreshEngine();
            Color red = new Color(1, 0, 0, 1);
            Color green = new Color(0, 1, 0, 1);
            CShareScene scene = new GameObject("Share").AddComponent<CShareScene>();
            // Left half opaque red, right half half-transparent blue.
            scene.watermark = new Texture2D(20, 10);
            scene.watermark.SetPixels(Enumerable.Range(0, 200).Select(i => i % 20 < 10 ? red : new Color(0, 0, 1, 0.5f)).ToArray());
            Texture2D picture = new Texture2D(200, 100);
            picture.SetPixels(Enumerable.Repeat(green, 200 * 100).ToArray());
            // The box's top-right pixel is made clear, to show the blend goes over white there.
            picture.SetPixel(194, 19, Color.clear);

            Assert.Same(picture, scene.MarkTexture(picture));

            TestKit.SameColor(red, picture.GetPixel(165, 5));
            TestKit.SameColor(red, picture.GetPixel(165, 19));
            // Blue at alpha 0.5 over green gives (0, 0.5, 0.5); over the cleared pixel (white) it
            // gives (0.5, 0.5, 1).
            TestKit.SameColor(new Color(0, 0.5f, 0.5f, 1), picture.GetPixel(194, 5));
            TestKit.SameColor(new Color(0.5f, 0.5f, 1, 1), picture.GetPixel(194, 19));
            Assert.All(new[] { (164, 5), (195, 5), (180, 4), (180, 20) }, p => TestKit.SameColor(green, picture.GetPixel(p.Item1, p.Item2)));
            // The 20-wide asset keeps its width, so only the picture was changed.
            Assert.Equal(20, scene.watermark.width);
        }

        [Fact]
        public void SetImage_KeepsTheWidth_HeightByTheTexturesAspect()
        {
            TestKit.FreshEngine();
            CShareScene scene = new GameObject("Share").AddComponent<CShareScene>();
            scene.image = new GameObject("Picture").AddComponent<RawImage>();
            // A frame that is not square, and the image set twice: the height follows the width.
            scene.image.rectTransform.sizeDelta = new Vector2(900, 600);
            Texture2D wide = new Texture2D(400, 200);
            // SetImage is not public, so it is reached through reflection.
            MethodInfo setImage = typeof(CShareScene).GetMethod("SetImage", BindingFlags.NonPublic | BindingFlags.Instance);

            setImage.Invoke(scene, new object[] { wide });
            // Calling it twice shows the height is worked out again from the kept width: 900 · 200
            // / 400 = 450 both times, with no compounding.
            setImage.Invoke(scene, new object[] { wide });

            Assert.Same(wide, scene.image.texture);
            Assert.Equal(new Vector2(900, 450), scene.image.rectTransform.sizeDelta);
        }
    }
}
