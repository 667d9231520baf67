/*
 * Drives the colouring scene end to end: each test boots the game against the shared backend
 * fixture, signs in a guest, waits for the menu and opens sketch 11, then issues text commands
 * through Commands.Run and checks the result on the page's render texture. Taps and drags are
 * given in texture pixels and turned into screen points by At, so tests think in the 128x128 map.
 * Pixel checks walk the texture by storage index (i = y * 128 + x), pick out one zone's indices
 * from the map, and compare each against an expected colour within a tolerance. Several helpers
 * are static because the scene objects are found by name at run time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using ArtColoringBook.Coloring;
using ArtColoringBook.Coloring.Palettes;
using ArtColoringBook.Core;
using ArtColoringBook.Menu;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ArtColoringBook.Tests
{
    /// <summary>
    /// The colouring scene's jobs on sketch 11 opened from the menu, and their rules.
    /// Its 128x128 map: zone 1 at pixel (10, 64), 2 at (64, 30), 3 (64, 60), 4 (64, 90), lines
    /// (zone 0) at (64, 20) and (22, 30). The page is 1000 px square from screen (40, 710).
    /// </summary>
    public class ColoringTests : IClassFixture<Backend>
    {
        /// <summary>
        /// Each channel is its hex byte over 255; a first tap with no palette change paints this
        /// colour.
        /// </summary>
        private static readonly Color Red = new Color(0xE5 / 255f, 0x39 / 255f, 0x35 / 255f); // Basic_1, chosen first
        /// <summary>
        /// Transparent white: what a default FillType paints, so a zone tapped twice reads as this,
        /// not as opaque white.
        /// </summary>
        private static readonly Color Clear = new Color(1, 1, 1, 0); // new FillType()
        /// <summary>
        /// The fixture is shared by every test in the class, so its server and the view counts it
        /// keeps carry across tests.
        /// </summary>
        private readonly Backend backend;

        public ColoringTests(Backend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Looked up by name on each use, so a reopened scene yields its new Illustration rather
        /// than a stale one.
        /// </summary>
        private static Illustration Page => Play.Get<Illustration>("Illustration");
        /// <summary>
        /// The page's target texture, which is what every pixel assertion reads.
        /// </summary>
        private static Texture2D Shot => Page.GetTarget().GetTexture();
        private static bool Active(string name) => Runtime.Find(name) != null;
        /// <summary>
        /// Reads the mode from which of the two mode buttons is active: spray counts as on only
        /// when the spray button shows and the fill button does not.
        /// </summary>
        private static bool Spray() => Active("SprayModeButton") && !Active("FillModeButton");
        /// <summary>
        /// Gives the undo and redo interactable flags as one string, e.g. "True False" when only
        /// undo is possible.
        /// </summary>
        private static string Buttons() => Play.Get<Button>("UndoButton").interactable + " " + Play.Get<Button>("RedoButton").interactable;

        /// <summary>
        /// Runs the command lines in order, one after another.
        /// </summary>
        private static void Run(params string[] lines) => Array.ForEach(lines, line => Commands.Run(line));

        /// <summary>Signs in a guest on a fresh data folder and opens sketch 11.</summary>
        private string Open()
        {
            // A new data folder per test, so saved fills and progress from other tests cannot leak
            // in; it is also returned for file checks.
            string dir = TestKit.FreshEngine();
            Game.Boot(dir, backend.Base);
            // Game.Start runs inside Commands.Capture so the login scene's objects are reachable
            // by the commands that follow.
            Commands.Capture(() => Game.Start("Login"));
            Run("click GuestButton");
            Menu();
            Reopen();
            return dir;
        }

        /// <summary>
        /// The menu counts as ready only once Racks is active and nine previews have a loaded
        /// texture; tapping earlier could miss Preview_11.
        /// </summary>
        private static void Menu() => Play.Until(() => Active("Racks") && Runtime.Find("Racks").GetComponentsInChildren<PreviewItem>().Count(p => p.image.texture != null) == 9, "the menu");

        private static void Reopen()
        {
            Run("tapon Preview_11");
            // Both the menu and the loading panel must be gone, not just the colouring scene
            // present, before pixels are read.
            Play.Until(() => Active("ColoringScene") && !Active("MenuScene") && !Active("LoadingPanel"), "the colouring scene");
        }

        /// <summary>Back to the menu, closing the rating question (its button listens a frame after it opens).</summary>
        private static void Back()
        {
            Run("click BackButton");
            // Waits for the popup's own Interactable flag, not just its presence, before the close
            // click is attempted.
            Play.Until(() => Active("DoYouLikePopup") && Play.Get<ArtColoringBook.Menu.Popups.CPopup>("DoYouLikePopup").Interactable, "the rating question");
            Run("wait 0.1", "click DoYouLikePopupClose");
            Menu();
        }

        /// <summary>
        /// Centre of texture pixel (x, y) on screen: each pixel spans 1000 / 128 = 7.8125 px.
        /// Example: At(64, 30) gives 40 + (int)(64.5 * 7.8125) = 543 and 710 + (int)(30.5 * 7.8125)
        /// = 948.
        /// </summary>
        private static string At(int x, int y) => (40 + (int)((x + 0.5f) * 7.8125f)) + " " + (710 + (int)((y + 0.5f) * 7.8125f));
        private static void Tap(int x, int y) => Run("tap " + At(x, y));
        /// <summary>
        /// Both ends go through At, so a stroke is described in texture pixels like a tap.
        /// </summary>
        private static void Drag(int x1, int y1, int x2, int y2) => Run("drag " + At(x1, y1) + " " + At(x2, y2) + " 8", "wait 0.5");

        /// <summary>Loads the palette of the kind, pages to its second pack if asked, taps the sample.</summary>
        private static void Choose(string kind, string sample, bool second = false)
        {
            // The first AllPalettesButton click opens the bar and the last closes it; a tap while
            // the bar is open paints nothing.
            Run("click AllPalettesButton", "click " + kind + "Button", "click PaletteButton(Clone)", "click AllPalettesButton");
            // A leftward swipe across the pack row pages to the kind's second pack.
            if (second) Run("drag 900 360 200 360 5", "wait 0.5");
            if (sample != null) Run("tapon " + sample);
        }

        private static int[] Zone(int zone)
        {
            // Indices come out in storage order, row by row from y = 0; the gradient check relies
            // on this order.
            int[] map = Page.GetMapBilder().map.map;
            return Enumerable.Range(0, map.Length).Where(i => map[i] == zone).ToArray();
        }

        /// <summary>Asserts each pixel of the zone (by index) has the expected colour.</summary>
        private static void Shows(int zone, Func<int, Color> expected, float tolerance = 1e-4f)
        {
            Color[] shot = Shot.GetPixels();
            // The distance is the largest absolute difference over the four channels, so one off
            // channel is enough to fail.
            Func<Color, Color, float> d = (a, b) => new[] { a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a }.Max(Math.Abs);
            int[] wrong = Zone(zone).Where(i => d(shot[i], expected(i)) > tolerance).ToArray();
            // With no mismatch this is 0; the message is still built, but only shown when the
            // assertion fails.
            int w = wrong.FirstOrDefault();
            // The first mismatch is reported as x,y (index % 128, index / 128) with both colours.
            Assert.True(wrong.Length == 0, wrong.Length + " differ, e.g. " + w % 128 + "," + w / 128 + ": " + shot[w] + " not " + expected(w));
        }

        /// <summary>Sketch 11's view count; asking adds one.</summary>
        private int Views() => int.Parse(new string(new HttpClient().GetStringAsync(backend.Base + "/api/resources/image/view/11/").Result.Where(char.IsDigit).ToArray()));

        /// <summary>Fills the zone with the pattern; it must show the swatch SampleTexture draws, tiled in x and y.</summary>
        private static void ShowsPattern(int zone, Texture2D pattern, Color tint, bool black, bool fill)
        {
            // A throwaway swatch built the way the palette builds one, so its prepared texture is
            // the reference for the page's pattern.
            SampleTexture sample = new GameObject("Swatch").AddComponent<SampleTexture>();
            sample.main = sample.gameObject.AddComponent<RawImage>();
            sample.main.texture = pattern;
            sample.SetTexture(pattern, tint, black);
            sample.Prepare();
            int first = Zone(zone)[0];
            Vector2 at = new Vector2(first % 128, first / 128);
            // The same point is passed as both ends, which makes the fill a single tap at the
            // zone's first pixel.
            if (fill) Page.GetTarget().Fill(new FillType(sample), at, at);
            // Each page pixel must equal the swatch pixel at (x % 16, y % 16). Example: index 3904
            // is (64, 30) and maps to swatch pixel (0, 14).
            Shows(zone, i => ((Texture2D)sample.main.texture).GetPixel(i % 128 % 16, i / 128 % 16));
        }

        /// <summary>Pastel: a quarter of the brush at distance 0, fading to none at the radius, 70.</summary>
        private static Color Blend(Color under, Color brush, float d) => Color.Lerp(under, brush, 0.25f * Math.Max(0f, 1f - d / 70f));

        [Fact]
        public void Open_CachesMapAndLineArt_CountsAView_ShowsThem()
        {
            int views = Views();
            Open();

            var library = CController.Instance.User.GetLibrary();
            Assert.Same(library.GetMap(11), Page.GetMapBilder());
            Assert.NotNull(Page.reference.texture);
            Assert.Same(library.GetTexture(11), Page.reference.texture);
            Assert.True(Shot.GetPixels().All(c => c == Color.white));
            // Two more views: one from the Views call just before, one from opening the sketch.
            Assert.Equal(views + 2, Views());
        }

        [Fact]
        public void Fill_ATapFills_AgainClears_OnALineNothing()
        {
            Open();
            Tap(64, 30);
            Shows(2, i => Red);
            Tap(64, 30);
            Shows(2, i => Clear);
            // The second tap removes the zone's entry from the filling rather than storing a clear
            // fill.
            Assert.Empty(Page.GetMapBilder().GetFilling());
            Color[] before = Shot.GetPixels();
            Tap(64, 20);
            // Zone 0 is the line art; a tap there must leave every pixel unchanged.
            Assert.Equal(before, Shot.GetPixels());

            // Gradients_1: E53935 to FDD835 over the zone's pixels in storage order.
            Choose("GRADIENT", "Gradients_1");
            Tap(64, 60);
            int[] zone = Zone(3);
            // The blend factor is (position in the zone + 1) / zone size, so the first pixel is
            // one step in and the last reaches the second colour.
            Shows(3, i => Color.Lerp(Red, new Color(0xFD / 255f, 0xD8 / 255f, 0x35 / 255f), (Array.IndexOf(zone, i) + 1f) / zone.Length));

            Choose("PATTERN", "Patterns_4");
            SampleTexture stripes = Play.Get<SampleTexture>("Patterns_4");
            Tap(64, 90);
            // No fill here: the tap already filled zone 4, and the swatch built from the same
            // pattern, tint and black flag is only the reference.
            ShowsPattern(4, stripes.GetTexture(), stripes.GetColor(), stripes.isBlack, false);
        }

        [Fact]
        public void Spray_APastelLocksItOn_PaintsItsStartZone_OthersToggle()
        {
            Open();
            Choose("PATTERN", "Pastels_1", true);
            Run("click SprayModeButton");
            Assert.True(Spray());

            // From zone 2 over the line into zone 1; the page stays.
            Drag(40, 30, 8, 30);
            Shows(1, i => Color.white);
            Shows(0, i => Color.white);
            // Pixel (30, 30) lies between the stroke's start and the line, so it must be tinted.
            Assert.True(Shot.GetPixel(30, 30).b < 0.99f);
            Assert.Equal(new Vector2(0, 250), ((RectTransform)Page.transform).anchoredPosition);
            // Only the start zone is recorded, though the stroke crossed into zone 1.
            Assert.Equal(new[] { 2 }, Page.GetMapBilder().GetFilling().Keys);

            // A one-frame stroke leaves its point queued; the next stroke does not start from it.
            var from = new System.Collections.Generic.List<Vector2>();
            // Records where each colour request says its stroke came from.
            Page.OnColorRequest += (page, hit, hitFrom, pressure) => from.Add(hitFrom);
            Run("drag " + At(40, 30) + " " + At(90, 30) + " 1", "wait 0.5");
            Drag(56, 60, 72, 60);
            // The message lists every recorded start point if the check fails.
            Assert.True(from.Count > 0 && from.All(f => f.y > 400), string.Join(" ", from));

            Choose("SOLID", null);
            // Picking a solid palette switches spray off; after that the two mode buttons swap
            // each other on every click.
            Assert.False(Spray());
            Run("click FillModeButton");
            Assert.True(Spray());
            Run("click SprayModeButton");
            Assert.False(Spray());
        }

        [Fact]
        public void UndoRedo_OfFillsAndStrokes_ButtonsWhenThereIsAStep()
        {
            Open();
            Assert.Equal("False False", Buttons());
            Tap(64, 30);
            Run("tapon Basic_4");
            Tap(64, 30);
            // Read back from the page rather than computed, so the redo check compares with
            // whatever Basic_4 painted.
            Color green = Shot.GetPixel(64, 30);
            Assert.Equal("True False", Buttons());
            Run("click UndoButton");
            Assert.Equal(Red, Shot.GetPixel(64, 30));
            Run("click UndoButton");
            Assert.Equal(Clear, Shot.GetPixel(64, 30));
            Assert.Equal("False True", Buttons());
            Run("click RedoButton", "click RedoButton");
            Assert.Equal(green, Shot.GetPixel(64, 30));
            Assert.Equal("True False", Buttons());

            // Undoing the second of two strokes rebuilds the zone as the first one left it.
            Choose("PATTERN", "Pastels_1", true);
            Drag(40, 30, 90, 30);
            Color[] first = Shot.GetPixels();
            Drag(40, 35, 90, 35);
            Color[] second = Shot.GetPixels();
            Run("click UndoButton");
            // The looser tolerance of 1e-3 applies to the rebuilt zone compared with the earlier
            // shot.
            Shows(2, i => first[i], 1e-3f);
            Run("click RedoButton");
            Shows(2, i => second[i], 1e-3f);
        }

        [Fact]
        public void Reset_NoKeeps_YesClearsPictureHistoryAndFiles()
        {
            string dir = Open();
            string[] files = { Path.Combine(dir, "11.txt"), Path.Combine(dir, "11_progress.png") };
            Tap(64, 30);
            // Both the fills text file and the progress image must exist before the reset can show
            // that it deletes them.
            Play.Until(() => files.All(File.Exists), "the saved fills and progress");

            Run("click ResetButton");
            Assert.True(Active("ResetPanel")); // its Animator's "Open" shows it
            Run("click ResetNoButton");
            Assert.False(Active("ResetPanel"));
            // Declining the reset leaves the fill in place.
            Assert.Equal(Red, Shot.GetPixel(64, 30));

            Run("click ResetButton", "click ResetYesButton", "wait 2.2");
            Assert.False(Active("ResetPanel"));
            Assert.True(Shot.GetPixels().All(c => c == Color.white));
            Assert.Equal("False False", Buttons());
            // A confirmed reset also removes both saved files.
            Assert.DoesNotContain(files, File.Exists);
        }

        [Fact]
        public void Save_After2s_BackShowsPreviewAndMyWorks_ReopenRestores()
        {
            string progress = Path.Combine(Open(), "11_progress.png");
            Tap(64, 30);
            Run("wait 1.8"); // 3 settling frames after the fill
            // Not saved yet after 1.8 s, so the save waits at least that long after a fill.
            Assert.False(File.Exists(progress));
            Play.Until(() => File.Exists(progress), "the progress file");

            Back();
            // The preview lays the line art over the picture by its alpha.
            Color line = CController.Instance.User.GetLibrary().GetTexture(11).GetPixel(64, 30);
            Color preview = ((Texture2D)Play.Get<PreviewItem>("Preview_11").image.texture).GetPixel(64, 30);
            // Expected preview pixel: red blended toward the line art's colour by its alpha,
            // within 0.003 per channel.
            TestKit.SameColor(Color.Lerp(Red, new Color(line.r, line.g, line.b), line.a), preview, 0.003f);
            Run("click Tab_MyWorks");
            Play.Until(() => Runtime.Find("MyWorksContent").GetComponentsInChildren<PreviewItem>().Any(p => p.info.id == 11), "sketch 11 in My Works");

            Reopen();
            TestKit.SameColor(Red, Shot.GetPixel(64, 30), 0.003f);
        }

        [Fact]
        public void AdsSpacer_TakesTheBannerHeightWhileAdsAreOn()
        {
            Open();
            // Banner 1080 x 50/360 = 150 px on a 1920 px screen of reference 1920, plus 50.
            Assert.Equal(200f, Play.Get<RectTransform>("AdsBottom").sizeDelta.y);

            // With this preference set, reopening the sketch shows no ads spacer at all.
            PlayerPrefs.SetString("Jallera.RemoveAds", "true");
            Back();
            Reopen();
            Assert.False(Active("AdsBottom"));
        }

        [Fact]
        public void ColorRequest_NoneWithBarOpenOrNoSample_SprayNeverClears()
        {
            Open();
            Run("click AllPalettesButton");
            Tap(64, 30);
            // A tap while the palette bar is open paints nothing, though the chosen swatch is
            // still recorded in Recent.
            Assert.Equal(Color.white, Shot.GetPixel(64, 30));
            Assert.Single(Play.Get<Pack>("Pack_Recent").samples); // the swatch still joins Recent
            // Clicking FillModeButton switches to spray, so the two taps below both paint and the
            // second does not clear.
            Run("click AllPalettesButton", "click FillModeButton");
            Tap(64, 30);
            Tap(64, 30);
            Assert.Equal(Red, Shot.GetPixel(64, 30));

            Choose("CUSTOM", null); // its first sample is the picker: none chosen
            Tap(64, 60);
            // No sample is chosen in the custom palette, so the tap leaves the zone white.
            Assert.Equal(Color.white, Shot.GetPixel(64, 60));
        }

        [Fact]
        public void Hit_MapsScreenToTexturePixels_AndFollowsThePage()
        {
            Open();
            // Screen x 219: page x 179, texture x 179 * 128 / 1000 = 22.9, the line; 220: 23.04, zone 2.
            Run("tap 219 948", "drag 544 1500 744 1500 5");
            int dx = (int)((RectTransform)Page.transform).anchoredPosition.x;
            Assert.True(dx > 0);
            // The same page point shifted by dx still lands on the line, so nothing is filled.
            Run("tap " + (219 + dx) + " 948");
            Assert.Empty(Page.GetMapBilder().GetFilling());
            Run("tap " + (220 + dx) + " 948");
            // One screen pixel further right reaches texture x 23, inside zone 2.
            Assert.Equal(Red, Shot.GetPixel(23, 30));
        }

        [Fact]
        public void Pastel_SegmentBlendsByDistanceInItsZone_LonePointStamps()
        {
            Open();
            Color brush = new Color(0.2f, 0.4f, 0.8f);
            SamplePastel sample = new GameObject("Brush").AddComponent<SamplePastel>();
            sample.SetColor(brush);
            Func<int, Vector2> xy = i => new Vector2(i % 128, i / 128);

            // Pixels (40, 30) to (80, 30); pixels lie before, beside and past it.
            Page.GetTarget().Fill(new[] { new FillType(sample), new FillType(sample) }, new[] { new Vector2(40, 30), new Vector2(80, 30) }, new[] { 2, 2 });
            // Each zone pixel is blended by its distance to the nearest point of the segment,
            // found by clamping its x to 40..80 on row 30.
            Shows(2, i => Blend(Color.white, brush, Vector2.Distance(xy(i), new Vector2(Mathf.Clamp(i % 128, 40, 80), 30))));
            // 16384 is 128 * 128: every pixel outside zone 2 stays white and no pixel inside it
            // does.
            Assert.Equal(16384 - Zone(2).Length, Shot.GetPixels().Count(c => c == Color.white));

            Color[] segment = Shot.GetPixels();
            // A lone point stamps a disc around (60, 40) over what the segment left.
            Page.GetTarget().Fill(new[] { new FillType(sample) }, new[] { new Vector2(60, 40) }, new[] { 2 });
            Shows(2, i => Blend(segment[i], brush, Vector2.Distance(xy(i), new Vector2(60, 40))));

            // Five points are drawn in batches of three; the second batch starts at the first's last point.
            Page.GetTarget().Clear();
            float[] x = { 25, 30, 35, 95, 100 };
            Page.GetTarget().Fill(x.Select(p => new FillType(sample)).ToArray(), x.Select(p => new Vector2(p, 30)).ToArray(), new[] { 2, 2, 2, 2, 2 });
            // The expected colour applies the four segments between consecutive points in order,
            // starting from white.
            Shows(2, i => Enumerable.Range(0, 4).Aggregate(Color.white, (c, s) => Blend(c, brush, Vector2.Distance(xy(i), new Vector2(Mathf.Clamp(i % 128, x[s], x[s + 1]), 30)))));
        }

        [Fact]
        public void PatternFill_TintsAsTheSwatchDoes_White_Black_Grey()
        {
            Open();
            Texture2D dots = Resources.Load<Texture2D>("Patterns/dots");
            // Three tints: white with no black flag, red with the black flag, then mid grey on a
            // second pattern.
            ShowsPattern(1, dots, Color.white, false, true);
            ShowsPattern(3, dots, Red, true, true);
            ShowsPattern(4, Resources.Load<Texture2D>("Patterns/stripes"), new Color(0.5f, 0.5f, 0.5f), false, true);
        }

        [Fact]
        public void UndoRedo_OfAPastelTapAndOfAFillOverIt_ShowTheTap()
        {
            Open();
            Choose("PATTERN", "Pastels_1", true);
            Tap(64, 30);
            Color[] tapped = Shot.GetPixels();
            Run("click UndoButton", "click RedoButton");
            // Undo then redo of a pastel tap rebuilds the same tinted zone.
            Shows(2, i => tapped[i], 1e-3f);

            Choose("SOLID", null);
            Tap(64, 30);
            Run("click UndoButton");
            // Undoing a solid fill over the tap brings back the tapped pastel, not a blank zone.
            Shows(2, i => tapped[i], 1e-3f);
        }
    }
}
