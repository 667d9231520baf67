/*
 * Boots the game on sketch 11 and works the palette UI through taps, drags and clicks. It checks
 * the result on a pixel of zone 3 in the illustration's texture, and in the saved data and Recent
 * list. Open either starts a guest on a fresh folder or reboots on a given folder, which is how
 * the tests check what is saved across a restart. Load goes through the palette bar and closes it
 * again, because fills are blocked while the bar is open. Two tests build a Pack and a Palette
 * subclass without the scenes to check layout and string conversion directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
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
    /// The palette jobs on sketch 11 and their rules. Screen (540, 1210) is in zone 3,
    /// pixel (64, 64); the racks span y 210-510, the labels y 520-600.
    /// </summary>
    public class PaletteTests : IClassFixture<Backend>
    {
        private const string Fill = "tap 540 1210";
        private readonly Backend backend;

        public PaletteTests(Backend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Runs the commands in turn and joins their printed output.
        /// </summary>
        private static string Run(params string[] lines) => string.Concat(lines.Select(Commands.Run));

        private static Sample[] Samples(string pack) => Play.Get<Pack>(pack).samples.Cast<Sample>().ToArray();

        /// <summary>
        /// Splits 0xRRGGBB into channels of 0 to 1, so 0x0000FF gives (0, 0, 1). The three-argument
        /// Color has alpha 1.
        /// </summary>
        private static Color Rgb(int rgb) => new Color((rgb >> 16) / 255f, (rgb >> 8 & 0xFF) / 255f, (rgb & 0xFF) / 255f);

        /// <summary>
        /// Reads the target texture, so a fill shows only once it has been painted into that
        /// texture.
        /// </summary>
        private static Color Zone3() => Play.Get<Illustration>("Illustration").GetTarget().GetTexture().GetPixel(64, 64);

        /// <summary>Boots (a new guest on a fresh folder when null) and opens sketch 11 from the menu.</summary>
        private string Open(string dir = null)
        {
            string used = dir ?? TestKit.FreshEngine();
            Game.Boot(used, backend.Base);
            Commands.Capture(() => Game.Start("Login"));
            // A fresh folder needs the guest login. A reused folder has a saved login, which goes
            // on by itself within the wait.
            Run(dir == null ? "click GuestButton" : "wait 2.1");
            // The menu counts as ready only when the login scene is gone and Preview_11's image
            // has loaded, so the tap lands on a live preview.
            Play.Until(() => Runtime.Find("LoginScene") == null && Runtime.Find("Preview_11") is GameObject p && p.GetComponent<PreviewItem>().image.texture != null, "the menu");
            Run("wait 0.5", "tapon Preview_11");
            // The colouring scene is ready only when the menu and the loading panel are gone and
            // the illustration has a texture to read.
            Play.Until(() => Runtime.Find("MenuScene") == null && Runtime.Find("LoadingPanel") == null && Play.Get<Illustration>("Illustration").GetTarget().GetTexture() != null, "the colouring scene");
            return used;
        }

        /// <summary>Loads the kind's palette through the bar and closes it.</summary>
        private static void Load(string kind)
        {
            // The first palette button of the kind is loaded, and the bar is closed again so later
            // fills are not blocked.
            Run("click AllPalettesButton", "click " + kind + "Button", "click PaletteButton(Clone)#0", "click AllPalettesButton");
        }

        /// <summary>A colour sample of 100x100, the default size.</summary>
        private static SampleColor NewColour(Color color)
        {
            SampleColor sample = new GameObject("colour").AddComponent<SampleColor>();
            // The sample's main image is assigned before SetColor, because the sample is built
            // outside any scene.
            sample.main = sample.gameObject.AddComponent<RawImage>();
            sample.SetColor(color);
            return sample;
        }

        [Fact]
        public void Bar_Toggles_ShowsOneKind_LoadsAPalette_BlocksFills_AndEndsTheHint()
        {
            Open();
            PalettesBar bar = Play.Get<PalettesBar>("PalettesBar");
            // Captured before any fill, this is the reference for whether a later fill landed.
            Color blank = Zone3();
            // Before the bar is used, the hint animation plays twice in 10 seconds.
            Assert.Equal(2, Regex.Matches(Run("wait 10"), "plays Roll").Count);

            Run("click AllPalettesButton", "click GRADIENTButton");
            Assert.True(bar.Opened);
            // Choosing GRADIENT leaves only that kind's header out of the four.
            Assert.Equal(new[] { "GRADIENT" }, "SOLID GRADIENT PATTERN CUSTOM".Split(' ').Where(k => Runtime.Find(k + "Header") != null));
            Assert.Equal(new[] { "Gradient" }, bar.content.GetComponentsInChildren<PaletteButton>().Select(b => b.label.text));

            Run("click PaletteButton(Clone)#0", Fill);
            Assert.Equal("Gradient", Play.Get<Palette>("Palette").instance.rackName);
            Assert.Equal(new[] { "Gradient" }, bar.content.GetComponentsInChildren<PaletteButton>(true).Where(b => b.choosen.activeSelf).Select(b => b.label.text));
            // The fill tap while the bar is open does not change the pixel.
            Assert.Equal(blank, Zone3());

            Run("click AllPalettesButton");
            // Closing the bar after loading a palette ends the hint, and fills work again.
            Assert.DoesNotContain("plays Roll", Run("wait 10"));
            Run(Fill);
            Assert.NotEqual(blank, Zone3());
        }

        [Fact]
        public void Packs_SwipeAndLabelTapMove_AndOneSampleIsSelectedAcrossPacks()
        {
            Open();
            Palette palette = Play.Get<Palette>("Palette");

            // Basic_3, chosen again after Soft_2, is highlighted again.
            Run("tapon Basic_3", "wait 0.3", "drag 900 360 200 360 5", "tapon Soft_2");
            Assert.Equal("Soft_2", palette.Sample.name);

            // Basic's label is left of Soft's.
            Run("tap 200 560", "wait 0.5", "tapon Basic_3");
            Assert.Equal("Basic_3", palette.Sample.name);
            // Only one sample, across all packs, has its Selected animator flag set.
            Assert.Equal(new[] { "Basic_3" }, palette.GetComponentsInChildren<Sample>().Where(s => s.GetComponent<Animator>().GetBool("Selected")).Select(s => s.name));
        }

        [Fact]
        public void Recent_TakesFillSamplesFirstOnce_NoPastel_AndComesBackAfterARestart()
        {
            string dir = Open();
            Run(Fill, "tapon Basic_3", Fill, "tapon Basic_1", Fill);
            Load("GRADIENT");
            Run("tapon Gradients_2", Fill);
            Load("PATTERN");
            Run("tapon Patterns_2", Fill, "drag 900 360 200 360 5", "tapon Pastels_1", Fill);
            // Six fills leave four Recent entries. The pastel sample is not added, and a sample is
            // added only once.
            Assert.Equal(4, Samples("Pack_Recent").Length);

            // Back on the palette shown first, Recent shows the saved list, not its stale samples.
            Load("SOLID");
            // Newest first: the pattern, then the gradient, then the two solid colours.
            Type[] kinds = { typeof(SampleTexture), typeof(SampleGradient), typeof(SampleColor), typeof(SampleColor) };
            Assert.Equal(kinds, Samples("Pack_Recent").Select(x => x.GetType()));
            TestKit.SameColor(Rgb(0xFDD835), ((SampleColor)Samples("Pack_Recent")[2]).color);

            Open(dir);
            Sample[] recent = Samples("Pack_Recent");
            SampleTexture pattern = Assert.IsType<SampleTexture>(recent[0]);
            // After the reboot the pattern comes back with its texture, black flag and colour, and
            // the gradient with both end colours.
            Assert.True(pattern.texture != null && pattern.isBlack);
            TestKit.SameColor(Rgb(0xE53935), pattern.color);
            Gradient grad = Assert.IsType<SampleGradient>(recent[1]).gradient;
            TestKit.SameColor(Rgb(0x1E88E5), grad.Evaluate(0f));
            TestKit.SameColor(Rgb(0x43A047), grad.Evaluate(1f));
            TestKit.SameColor(Rgb(0xFDD835), Assert.IsType<SampleColor>(recent[2]).color);
            TestKit.SameColor(Rgb(0xE53935), Assert.IsType<SampleColor>(recent[3]).color);

            // Recent is two labels to the right, its samples in a row; the pattern repeats by icon.
            Run("tap 910 560", "wait 0.5", "tap 910 560", "wait 0.5", "tap 757 405");
            // The tap lands on the fourth Recent sample, which is the same object read from the
            // pack after the reboot.
            Assert.Same(recent[3], Play.Get<Palette>("Palette").Sample);
            Run("wait 0.3", "tap 322 405", Fill);
            Assert.Same(recent[0], Play.Get<Palette>("Palette").Sample);
            // Filling with a sample already in Recent keeps the saved list at four entries.
            Assert.Equal(4, CController.Instance.data.RecentPalette.samples.Length);
        }

        [Fact]
        public void Custom_PickedColoursJoinThePackAndAreSaved_AsIsARemovalInEditMode()
        {
            // The value is the colour picked below, with channels 10, 200 and 30 written as 0x0A,
            // 0xC8 and 0x1E.
            Color green = Rgb(0x0AC81E);
            string dir = Open();
            Load("CUSTOM");
            Run("tapon Custom1_Picker", "pick 10 200 30", "click ApplyColorButton", "tapon Custom1_Picker");
            // The receiver's colour is set directly with alpha 0.4, and the applied sample keeps
            // alpha 1.
            UnityEngine.Object.FindObjectOfType<ExampleColorReceiver>().color = new Color(1f, 0.5f, 0f, 0.4f);
            Run("click ApplyColorButton");
            Assert.Equal(1f, ((SampleColor)Samples("Pack_Custom1")[1]).color.a);
            // The Custom1 label takes its first colour as its background.
            TestKit.SameColor(green, Play.Get<PaletteLabel>("Label_Custom1").background.color);
            Run("drag 900 360 200 360 5", "wait 0.3", "tapon Custom2_Picker", "pick 0 0 255", "click ApplyColorButton");

            Open(dir);
            Load("CUSTOM");
            Sample[] samples = Samples("Pack_Custom1");
            TestKit.SameColor(green, ((SampleColor)samples[0]).color);
            TestKit.SameColor(new Color(1f, 0.5f, 0f), ((SampleColor)samples[1]).color);
            TestKit.SameColor(green, Play.Get<PaletteLabel>("Label_Custom1").background.color);

            // A zero-length drag over 40 steps works as a long press and puts every sample of the
            // pack into removing mode.
            Run("drag 540 300 540 300 40");
            Assert.True(samples[0].IsRemoving() && samples[1].IsRemoving());
            Run("click Sample_Remove#0");
            // Custom colours are saved as space-joined channel strings, and only the orange one is
            // left.
            Assert.Equal(new[] { string.Join(" ", 1f, 0.5f, 0f) }, CController.Instance.GetCustomPalettes().palettes[0].colors);
            Run("tap 900 250");
            // A tap elsewhere on the rack ends removing mode.
            Assert.False(samples[1].IsRemoving());

            // With Custom1's last colour removed, Custom2's blue comes back in Custom2.
            Run("wait 0.3", "drag 540 300 540 300 40", "click Sample_Remove#0");
            Open(dir);
            Load("CUSTOM");
            // With both of Custom1's colours removed, the pack shows a single sample after the
            // reboot, and Custom2 still holds its blue.
            Assert.Single(Samples("Pack_Custom1"));
            TestKit.SameColor(Rgb(0x0000FF), ((SampleColor)Samples("Pack_Custom2")[0]).color);
        }

        [Fact]
        public void AddToRecent_KeepsAtMost22NewestFirst_AndSkipsRepeats()
        {
            Open();
            Controller palettes = Play.Get<Controller>("Palettes");
            // Red is i / 32 for i from 0 to 22, which is 23 colours, one more than the limit. The
            // last call repeats colour 5.
            for (int i = 0; i < 23; i++) palettes.AddToRecent(NewColour(new Color(i / 32f, 0f, 0f)));
            palettes.AddToRecent(NewColour(new Color(5 / 32f, 0f, 0f)));

            // Colour 0 dropped, the repeat of 5 left where it was.
            JSON.CustomSample[] saved = CController.Instance.data.RecentPalette.samples;
            // Multiplying the saved red by 32 and rounding gives back i. The saved colours run 22
            // down to 1: colour 0 was pushed out, and the repeat of 5 kept its place.
            Assert.Equal(Enumerable.Range(1, 22).Reverse(), saved.Select(s => (int)Math.Round(float.Parse(s.color.Split(' ')[0]) * 32)));
            Assert.Equal(22, Samples("Pack_Recent").Length);
        }

        /// <summary>The palette's protected string forms of colours and gradients.</summary>
        private class Strings : Palette
        {
            /// <summary>
            /// The subclass exists only to reach the palette's protected converters.
            /// </summary>
            public string Write(Color c) => ConverColorToString(c);
            public Color ReadColour(string s) => ConverColorFromString(s);
            public string Write(Gradient g) => ConverGradientToString(g);
            public Gradient ReadGradient(string s) => ConverGradientFromString(s);
        }

        [Fact]
        public void ColourAndGradientStrings_RoundTrip_DroppingAlphaAndMiddleKeys()
        {
            TestKit.FreshEngine();
            GameObject go = new GameObject("palette");
            go.SetActive(false);  // its OnEnable needs the scene
            Strings palette = go.AddComponent<Strings>();

            string colour = palette.Write(new Color(0.25f, 0.5f, 1f, 0.3f));
            // Alpha is dropped, and the three channels are joined by spaces.
            Assert.Equal(string.Join(" ", 0.25f, 0.5f, 1f), colour);
            // Reading the string back gives alpha 1.
            Assert.Equal(new Color(0.25f, 0.5f, 1f, 1f), palette.ReadColour(colour));

            Color red = new Color(1f, 0f, 0f), green = new Color(0f, 1f, 0f);
            Gradient three = new Gradient();
            three.SetKeys(new[] { new GradientColorKey(red, 0f), new GradientColorKey(green, 0.4f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0.5f, 1f) });
            string text = palette.Write(three);
            // From the three colour keys the string holds red and green joined by ";", and the
            // white key is not written.
            Assert.Equal(palette.Write(red) + ";" + palette.Write(green), text);
            Gradient back = palette.ReadGradient(text);
            // Read back, the two colours sit at times 0 and 1 with alpha 1, whatever the alpha
            // keys were.
            Assert.Equal(new[] { (red, 0f), (green, 1f) }, back.colorKeys.Select(k => (k.color, k.time)));
            Assert.Equal(new[] { 1f, 1f }, back.alphaKeys.Select(k => k.alpha));
        }

        [Fact]
        public void Pack_LaysOutRowsOf5And6OnEachChange_CollapsesOffRatio_SetLimitDropsTheTail()
        {
            TestKit.FreshEngine();
            Pack pack = new GameObject("pack").AddComponent<Pack>();
            pack.container = new GameObject("samples").transform;
            Func<int, Vector2> at = i => ((RectTransform)pack.samples[i].transform).anchoredPosition;

            // Cells of 100, margin 5: rows of 5 and 6, 11 to a group.
            Sample[] loaded = new int[12].Select(i => NewColour(Color.white)).ToArray();
            pack.Load(loaded);
            // Columns are 100 + 5 = 105 apart. The 5-row spans -210 to 210, the 6-row starts at
            // -262.5 (2.5 columns left), and index 11 starts the next group.
            Assert.Equal(new Vector2(-210f, -60f), at(0));
            Assert.Equal(new Vector2(-262.5f, -165f), at(5));
            Assert.Equal(new Vector2(-210f, -265f), at(11));

            // Adding a sample lays the whole pack out again, which moves index 1 into the second
            // slot.
            pack.Add(NewColour(Color.white), true);
            Assert.Equal(new Vector2(-105f, -60f), at(1));

            pack.Ratio = 1f;
            pack.CorrectPosition();
            // With Ratio 1 every one of the 13 samples sits at the same point.
            Assert.All(Enumerable.Range(0, 13), i => Assert.Equal(new Vector2(-210f, -100f), at(i)));

            // Under 5 samples: one centred row.
            pack.Ratio = 0f;
            pack.SetLimit(3);
            // The frame lets the samples that SetLimit dropped finish being destroyed before the
            // null checks below.
            Runtime.Frame();
            Assert.Equal(new[] { -105f, 0f, 105f }, new[] { 0, 1, 2 }.Select(i => at(i).x));
            Assert.Equal(-75f, at(0).y);
            // Because the earlier Add went to the front, the first loaded samples moved back one
            // place. Of the original samples, only the first two stay, and the dropped ones
            // compare equal to null.
            Assert.True(pack.samples[2] == loaded[1] && loaded[2] == null && loaded[11] == null);
        }
    }
}
