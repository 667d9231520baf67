/*
 * Builds Stock's coloring templates in code: the base and pastel samples, the palette button, a
 * pack, a label and the four palette racks. Build creates each through the New… helpers and
 * Runtime.MakeTemplate, and describes each rack as (label, sample factory) pairs. For each pair,
 * Rack makes one Pack and one PaletteLabel, and it adds a trailing empty "Recent" pack. It runs
 * each factory against its own pack, so the samples sit under that pack's container, and it calls
 * Packs.Init before turning the rack into a template. Colours are kept as 0xRRGGBB ints and
 * converted by Rgb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArtColoringBook.Assets;
using ArtColoringBook.Coloring.Palettes;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Stock's coloring prefabs as templates: the sample and pastel sample (a base Sample that the
    /// palette swaps for its kind), the palette button, pack and label, and the palettes SOLID,
    /// GRADIENT, PATTERN (patterns and pastels) and CUSTOM, each rack ending with the empty recent
    /// pack. Art paths point into src/Resources, as the prefabs referenced it.
    /// </summary>
    public static class PaletteTemplates
    {
        /// <summary>
        /// Side of every sample and of its main image, in both width and height.
        /// </summary>
        public const float SampleSize = 140f;
        /// <summary>
        /// Packs span 1080, the full width of the 1080x1920 canvas the scenes lay out on.
        /// </summary>
        public const float PackWidth = 1080f;
        public const float PackHeight = 300f;
        public const float LabelWidth = 360f;

        /// <summary>
        /// In array order, Basic becomes Basic_1..Basic_11 and Soft becomes Soft_1..Soft_6 in the
        /// Solid rack.
        /// </summary>
        private static readonly int[] Basic = { 0xE53935, 0xFB8C00, 0xFDD835, 0x43A047, 0x00897B, 0x1E88E5, 0x3949AB, 0x8E24AA, 0xD81B60, 0x6D4C41, 0x212121 };
        private static readonly int[] Soft = { 0xEF9A9A, 0xFFCC80, 0xFFF59D, 0xA5D6A7, 0x90CAF9, 0xCE93D8 };
        /// <summary>
        /// Each row holds a start and an end colour: row i becomes Gradients_(i+1), with column 0
        /// at time 0 and column 1 at time 1.
        /// </summary>
        private static readonly int[,] Gradients = { { 0xE53935, 0xFDD835 }, { 0x1E88E5, 0x43A047 }, { 0x8E24AA, 0xD81B60 }, { 0x212121, 0xFFFFFF } };
        private static readonly int[] Pastels = { 0xE53935, 0xFDD835, 0x43A047, 0x1E88E5 };

        /// <summary>Fills Stock's coloring fields; called while the Login scene is built.</summary>
        public static void Build(Stock stock)
        {
            stock.sample = Runtime.MakeTemplate(NewSample<Sample>("Sample", null, null).gameObject);
            stock.pastelSample = Runtime.MakeTemplate(NewSample<Sample>("PastelSample", null, "Pastels/chalk").gameObject);
            stock.paletteButton = PaletteButton();
            stock.pack = Runtime.MakeTemplate(NewPack("Pack", null).gameObject);
            stock.paletteLabel = Runtime.MakeTemplate(NewLabel("PaletteLabel", null, string.Empty).gameObject);
            // Counts per rack: Solid has Basic, Soft and Recent; Gradient has Gradients and
            // Recent; Pattern has Patterns, Pastels and Recent; Custom has Custom1 to Custom3,
            // each holding one picker sample, and Recent.
            stock.palettes = new PaletteLabelModel[]
            {
                Rack("Solid", Packs.PALETTE_TYPE.SOLID,
                    ("Basic", p => Basic.Select((c, i) => Colour(p, "Basic_" + (i + 1), c))),
                    ("Soft", p => Soft.Select((c, i) => Colour(p, "Soft_" + (i + 1), c)))),
                Rack("Gradient", Packs.PALETTE_TYPE.GRADIENT,
                    ("Gradients", p => Enumerable.Range(0, Gradients.GetLength(0)).Select(i => Gradient(p, i)))),
                Rack("Pattern", Packs.PALETTE_TYPE.PATTERN,
                    ("Patterns", p => new[] { Pattern(p, 1, "dots", 0xFFFFFF, false), Pattern(p, 2, "dots", 0xE53935, true), Pattern(p, 3, "stripes", 0xFFFFFF, false), Pattern(p, 4, "stripes", 0x1E88E5, false) }),
                    ("Pastels", p => Pastels.Select((c, i) => Pastel(p, "Pastels_" + (i + 1), c)))),
                Rack("Custom", Packs.PALETTE_TYPE.CUSTOM,
                    ("Custom1", p => new[] { NewSample<SamplePicked>("Custom1_Picker", p.Container, "Icons/picker") }),
                    ("Custom2", p => new[] { NewSample<SamplePicked>("Custom2_Picker", p.Container, "Icons/picker") }),
                    ("Custom3", p => new[] { NewSample<SamplePicked>("Custom3_Picker", p.Container, "Icons/picker") }))
            };
        }

        /// <summary>
        /// One palette: a Packs rack with a pack and a label per entry, then the empty "Recent"
        /// pack, and the model the bar shows for it.
        /// </summary>
        private static PaletteLabelModel Rack(string name, Packs.PALETTE_TYPE type, params (string label, Func<Pack, IEnumerable<Sample>> samples)[] entries)
        {
            GameObject go = Ui.Node("Packs_" + name, null, 0, 0, PackWidth, PackHeight);
            Packs packs = go.AddComponent<Packs>();
            packs.name = name;
            packs.icon = Ui.Sprite("palette_" + name.ToLowerInvariant());
            packs.paletteType = type;
            List<Shelf> shelfs = new List<Shelf>();
            List<Label> labels = new List<Label>();
            // Recent is appended to every rack with a factory that yields nothing, so its pack
            // starts empty; shelfs and labels grow together, so label i belongs to pack i, for
            // example three of each for Solid.
            foreach (var entry in entries.Append(("Recent", p => Enumerable.Empty<Sample>())))
            {
                Pack pack = NewPack("Pack_" + entry.label, go.transform);
                // ToArray forces the lazy Select here, so the samples are created now, under this
                // pack's container, before Init runs and before the rack becomes a template.
                pack.samples = entry.samples(pack).ToArray();
                shelfs.Add(pack);
                labels.Add(NewLabel("Label_" + entry.label, go.transform, entry.label));
            }
            // Init gets the rack name and the two parallel arrays; it has to run before
            // MakeTemplate.
            packs.Init(name, shelfs.ToArray(), labels.ToArray());
            Runtime.MakeTemplate(go);
            return new PaletteLabelModel { name = name, icon = packs.icon, packs = packs };
        }

        /// <summary>A pack as wide as the rack; its samples hang from the top edge (Pack lays them out downwards).</summary>
        private static Pack NewPack(string name, Transform parent)
        {
            GameObject go = Ui.Node(name, parent, 0, 0, PackWidth, PackHeight);
            Pack pack = go.AddComponent<Pack>();
            // The samples node sits at y = PackHeight / 2 = 150 with zero height, which is the
            // pack's top edge.
            pack.container = Ui.Node(name + "_Samples", go.transform, 0, PackHeight / 2f, PackWidth, 0).transform;
            return pack;
        }

        private static PaletteLabel NewLabel(string name, Transform parent, string text)
        {
            GameObject go = Ui.Node(name, parent, 0, 0, LabelWidth, 80);
            PaletteLabel label = go.AddComponent<PaletteLabel>();
            label.background = Ui.Node(name + "_Background", go.transform, 0, 0, LabelWidth, 80).AddComponent<RawImage>();
            label.background.raycastTarget = false;
            label.label = Ui.Text(name + "_Text", go.transform, 0, 0, LabelWidth, 80, text);
            // The 30x30 badge at (160, 25) lies inside the top-right corner of the 360x80 label,
            // whose half sizes are 180 and 40; it starts hidden.
            label.premium = Ui.Image(Ui.Node(name + "_Premium", go.transform, 160, 25, 30, 30), "premium_badge", Color.white);
            label.premium.gameObject.SetActive(false);
            return label;
        }

        /// <summary>A sample: its main image (the icon from Resources when given), the hidden remove button and the selection Animator.</summary>
        private static T NewSample<T>(string name, Transform parent, string icon) where T : Sample
        {
            GameObject go = Ui.Node(name, parent, 0, 0, SampleSize, SampleSize);
            go.AddComponent<Animator>();
            T sample = go.AddComponent<T>();
            sample.main = Ui.Node(name + "_Main", go.transform, 0, 0, SampleSize, SampleSize).AddComponent<RawImage>();
            sample.main.raycastTarget = false;
            // With an icon, the texture loads by its Resources path without extension, and
            // iconPath records the asset path: "Icons/picker" gives
            // "Assets/Resources/Icons/picker.png". With null, neither is set here.
            if (icon != null)
            {
                sample.main.texture = Resources.Load<Texture2D>(icon);
                sample.iconPath = "Assets/Resources/" + icon + ".png";
            }
            // The remove button sits near the sample's top-right corner and starts hidden.
            sample.RemoveButton = Ui.Button(name + "_Remove", go.transform, 50, 50, 50, 50, "x", null);
            sample.RemoveButton.gameObject.SetActive(false);
            return sample;
        }

        private static Sample Colour(Pack pack, string name, int rgb)
        {
            SampleColor sample = NewSample<SampleColor>(name, pack.Container, null);
            sample.SetColor(Rgb(rgb));
            return sample;
        }

        private static Sample Gradient(Pack pack, int i)
        {
            SampleGradient sample = NewSample<SampleGradient>("Gradients_" + (i + 1), pack.Container, "Icons/gradient_" + (i + 1));
            Gradient gradient = new Gradient();
            // Both alpha keys are 1, so the gradient is opaque along its whole length.
            gradient.SetKeys(
                new[] { new GradientColorKey(Rgb(Gradients[i, 0]), 0f), new GradientColorKey(Rgb(Gradients[i, 1]), 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            sample.SetGradient(gradient);
            return sample;
        }

        /// <summary>
        /// i names the sample and its icon (Patterns_i, Icons/pattern_i); texture picks the image
        /// under Patterns, which is loaded for SetTexture and also recorded as an asset path; tint
        /// and black are passed through.
        /// </summary>
        private static Sample Pattern(Pack pack, int i, string texture, int tint, bool black)
        {
            SampleTexture sample = NewSample<SampleTexture>("Patterns_" + i, pack.Container, "Icons/pattern_" + i);
            sample.texturePath = "Assets/Resources/Patterns/" + texture + ".png";
            sample.SetTexture(Resources.Load<Texture2D>("Patterns/" + texture), Rgb(tint), black);
            return sample;
        }

        private static Sample Pastel(Pack pack, string name, int rgb)
        {
            // Pastels share the chalk icon and differ only in the colour set on them.
            SamplePastel sample = NewSample<SamplePastel>(name, pack.Container, "Pastels/chalk");
            sample.SetColor(Rgb(rgb));
            return sample;
        }

        /// <summary>A palette bar button: icon, name and the "chosen" mark.</summary>
        private static GameObject PaletteButton()
        {
            GameObject go = Ui.Node("PaletteButton", null, 0, 0, 240, 140);
            PaletteButton button = go.AddComponent<PaletteButton>();
            button.button = go.AddComponent<Button>();
            // The background image is the Button's target graphic; the icon image gets no sprite
            // here and the name text starts empty.
            button.button.targetGraphic = Ui.Image(go, "palette_button", Color.white);
            button.icon = Ui.Image(Ui.Node("PaletteIcon", go.transform, 0, 20, 80, 80), null, Color.white);
            button.label = Ui.Text("PaletteName", go.transform, 0, -45, 240, 50, string.Empty);
            button.choosen = Ui.Node("Chosen", go.transform, 0, -65, 240, 10);
            Ui.Image(button.choosen, "palette_chosen", Color.white);
            button.choosen.SetActive(false);
            return Runtime.MakeTemplate(go);
        }

        private static Color Rgb(int rgb)
        {
            // Shifts and masks take out the red, green and blue bytes and scale each to 0..1 with
            // alpha 1: 0xFFFFFF gives (1, 1, 1, 1); in 0x1E88E5, red is 0x1E = 30, and 30/255 ≈
            // 0.118.
            return new Color((rgb >> 16 & 0xFF) / 255f, (rgb >> 8 & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
        }
    }
}
