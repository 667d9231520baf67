using System.Reflection;
using ArtColoringBook.Coloring;
using ArtColoringBook.Coloring.Palettes;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The Coloring scene on a 1080x1920 canvas (y up from the centre): the top bar (back, undo,
    /// redo, reset, share), the illustration, the mode toggle and the palettes button, the palette
    /// (labels over the racks), the bottom ads spacer, then the palettes bar, the reset dialog, the
    /// colour picker, the loading overlay and the veil.
    /// </summary>
    public static class ColoringScene
    {
        public static void Build()
        {
            CColoringScene scene = Ui.Scene<CColoringScene>("ColoringScene", "coloring_background");
            scene.canvasScaler = scene.GetComponent<CanvasScaler>();
            Transform c = scene.container;

            Processor processor = Ui.Node("Processor", c, 0, 0, 0, 0).AddComponent<Processor>();
            scene.processor = processor;
            processor.illustration = Illustration(c);

            Transform top = Ui.Node("TopBar", c, 0, 860, 1080, 140).transform;
            Ui.Button("BackButton", top, -440, 0, 180, 120, "Back", scene.LoadMenu);
            processor.undoBtn = Ui.Button("UndoButton", top, -170, 0, 160, 120, "Undo", processor.Undo);
            processor.doBtn = Ui.Button("RedoButton", top, 0, 0, 160, 120, "Redo", processor.Do);
            processor.reset = Ui.Button("ResetButton", top, 170, 0, 160, 120, "Reset", processor.ShowReseter);
            Ui.Button("ShareButton", top, 440, 0, 180, 120, "Share", scene.LoadShare);
            processor.undoBtn.interactable = false;
            processor.doBtn.interactable = false;

            GameObject modes = Ui.Node("ModeToggler", c, -370, -300, 300, 100);
            ModeToggler toggler = modes.AddComponent<ModeToggler>();
            toggler.processor = processor;
            toggler.mode1 = Ui.Button("FillModeButton", modes.transform, 0, 0, 300, 100, "Mode: fill", toggler.ToggleMode);
            toggler.mode2 = Ui.Button("SprayModeButton", modes.transform, 0, 0, 300, 100, "Mode: spray", toggler.ToggleMode);
            toggler.mode2.gameObject.SetActive(false);

            Controller palettes = Ui.Node("Palettes", c, 0, 0, 0, 0).AddComponent<Controller>();
            processor.palettes = palettes;
            palettes.paletteStock = Ui.Node("PaletteStock", palettes.transform, 0, 0, 0, 0).AddComponent<PaletteStock>();
            palettes.palette = Palette(palettes.transform, scene, palettes.paletteStock);

            GameObject spacer = Ui.Node("AdsBottom", c, 0, -960, 1080, 0);
            Ui.Rect(spacer).pivot = new Vector2(0.5f, 0f);
            scene.adsBottom = spacer.AddComponent<LayoutElement>();
            spacer.AddComponent<RawImage>().raycastTarget = false;
            spacer.AddComponent<PreferredHeight>();

            palettes.bar = Bar(c);
            Button all = Ui.Button("AllPalettesButton", c, 370, -300, 300, 100, "Palettes", palettes.bar.Toogle);
            all.gameObject.AddComponent<Animator>();
            all.gameObject.AddComponent<AnimatedTrigger>().trigger = "Roll";
            AllPalettesButton hint = all.gameObject.AddComponent<AllPalettesButton>();
            hint.interval = 5f;
            hint.palettesBar = palettes.bar;

            GameObject dialog = Ui.Node("ResetDialog", c, 0, 0, 0, 0);
            processor.resetter = dialog.AddComponent<Animator>();
            GameObject panel = Panel(dialog, "ResetPanel", 900, 500, "Open");
            Ui.Text("ResetQuestion", panel.transform, 0, 100, 800, 100, "Start this picture again?");
            Ui.Button("ResetYesButton", panel.transform, -200, -120, 300, 120, "Yes", processor.Reset);
            Ui.Button("ResetNoButton", panel.transform, 200, -120, 300, 120, "No", processor.HideReseter);

            palettes.palette.picker = Picker(c);

            GameObject loading = Ui.Node("Loading", c, 0, 0, 0, 0);
            scene.loading = loading.AddComponent<Animator>();
            Ui.Text("LoadingText", Panel(loading, "LoadingPanel", 1080, 1920, "Open").transform, 0, 0, 800, 100, "Loading...");

            Ui.Veil(scene);
        }

        /// <summary>
        /// The page: its collider takes the presses; the painted target (TextureProcessor) under the
        /// line-art reference, which the hits are measured on.
        /// </summary>
        private static Illustration Illustration(Transform parent)
        {
            GameObject page = Ui.Node("Illustration", parent, 0, 250, 1000, 1000);
            page.AddComponent<BoxCollider2D>();
            Illustration illustration = page.AddComponent<Illustration>();
            GameObject target = Ui.Node("Target", page.transform, 0, 0, 1000, 1000);
            TextureProcessor processor = target.AddComponent<TextureProcessor>();
            processor.image = target.AddComponent<RawImage>();
            processor.image.raycastTarget = false;
            illustration.target = processor;
            illustration.reference = Ui.Node("Reference", page.transform, 0, 0, 1000, 1000).AddComponent<RawImage>();
            return illustration;
        }

        /// <summary>
        /// The palette: the labels strip (one label wide, the others beside it) over the racks strip
        /// (one pack wide, the packs in a row after it); both strips have a mouse retranslator, the
        /// racks their own collider, the labels one as wide as the screen around them; the layout
        /// groups' padding pages them.
        /// </summary>
        private static Palette Palette(Transform parent, CColoringScene scene, PaletteStock stock)
        {
            GameObject go = Ui.Node("Palette", parent, 0, 0, 0, 0);

            // The strip's collider spans the visible strip, so the neighbouring labels take taps too.
            GameObject strip = Ui.Node("PaletteLabelsStrip", go.transform, 0, -400, 1080, 80);
            strip.AddComponent<BoxCollider2D>();
            GameObject labels = Ui.Node("PaletteLabels", strip.transform, 0, 0, PaletteTemplates.LabelWidth, 80);
            strip.AddComponent<ColliderArea>().target = labels;
            labels.AddComponent<HorizontalLayoutGroup>().spacing = 10;
            labels.AddComponent<StackLayout>();
            labels.AddComponent<MouseEventsRetranslator>();
            labels.AddComponent<Animator>();

            GameObject racks = Ui.Node("PaletteRacks", go.transform, 0, -600, PaletteTemplates.PackWidth, PaletteTemplates.PackHeight);
            racks.AddComponent<HorizontalLayoutGroup>();
            racks.AddComponent<StackLayout>();
            racks.AddComponent<BoxCollider2D>();
            racks.AddComponent<MouseEventsRetranslator>();

            Palette palette = go.AddComponent<Palette>();
            palette.scene = scene;
            palette.stock = stock;
            palette.labelsTransform = Ui.Rect(labels);
            palette.racksTransform = Ui.Rect(racks);
            return palette;
        }

        /// <summary>
        /// The palettes bar over the palette area: kind buttons, the kind headers and the row the
        /// palette buttons go in; it shows while its Animator's "Show" is on.
        /// </summary>
        private static PalettesBar Bar(Transform parent)
        {
            GameObject go = Ui.Node("PalettesBar", parent, 0, -660, 1080, 600);
            go.AddComponent<Animator>();
            PalettesBar bar = go.AddComponent<PalettesBar>();
            Transform panel = Panel(go, "PalettesPanel", 1080, 600, "Show").transform;
            string[] kinds = { "SOLID", "GRADIENT", "PATTERN", "CUSTOM" };
            GameObject[] headers = new GameObject[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                string kind = kinds[i];
                Ui.Button(kind + "Button", panel, -405 + 270 * i, 230, 250, 100, kind, () => bar.ChangePallete(kind));
                headers[i] = Ui.Text(kind + "Header", panel, 0, 120, 900, 80, kind + " palettes").gameObject;
            }
            bar.hSolid = headers[0];
            bar.hGradient = headers[1];
            bar.hPatern = headers[2];
            bar.hCustom = headers[3];
            GameObject content = Ui.Node("PalettesContent", panel, 0, -60, 0, 140);
            StackLayout row = content.AddComponent<StackLayout>();
            row.fit = true;
            row.spacing = 20;
            bar.content = content.transform;
            return bar;
        }

        /// <summary>The colour picker popup (hidden): the colour wheel, the picked colour and Apply.</summary>
        private static ColorPicker Picker(Transform parent)
        {
            GameObject go = Ui.Node("ColorPicker", parent, 0, 0, 900, 900);
            Ui.Image(go, "popup_background", Color.white);
            ColorPicker picker = go.AddComponent<ColorPicker>();
            GameObject wheel = Ui.Node("ColorWheel", go.transform, 0, 100, 600, 600);
            Ui.Image(wheel, "color_wheel", Color.white);
            picker.picker = wheel.AddComponent<ExampleColorReceiver>();
            picker.sampleImage = Ui.Image(Ui.Node("PickedColor", go.transform, -200, -320, 200, 120), null, Color.white);
            picker.applyButton = Ui.Button("ApplyColorButton", go.transform, 150, -320, 300, 120, "Apply", null);
            picker.closeButton = Ui.Button("ColorPickerClose", go.transform, 400, 400, 80, 80, "X", null);
            go.SetActive(false);
            return picker;
        }

        /// <summary>A hidden panel under <paramref name="owner"/> that its Animator's bool <paramref name="parameter"/> shows.</summary>
        private static GameObject Panel(GameObject owner, string name, float w, float h, string parameter)
        {
            GameObject panel = Ui.Node(name, owner.transform, 0, 0, w, h);
            Ui.Image(panel, "popup_background", Color.white);
            AnimatedPanel shows = owner.AddComponent<AnimatedPanel>();
            shows.parameter = parameter;
            shows.panel = panel;
            panel.SetActive(false);
            return panel;
        }
    }

    /// <summary>
    /// What a panel's animation does in the scene, which the Animator stand-in leaves out: the
    /// panel shows while the Animator's bool parameter is on.
    /// </summary>
    public class AnimatedPanel : MonoBehaviour
    {
        public string parameter;
        public GameObject panel;

        protected void Update()
        {
            panel.SetActive(GetComponent<Animator>().GetBool(parameter));
        }
    }

    /// <summary>
    /// What a trigger's animation does, which the Animator stand-in leaves out: it plays once per
    /// trigger (and says so), taking the trigger.
    /// </summary>
    public class AnimatedTrigger : MonoBehaviour
    {
        public string trigger;

        protected void Update()
        {
            Animator animator = GetComponent<Animator>();
            if (animator.GetBool(trigger))
            {
                animator.ResetTrigger(trigger);
                Debug.Log(name + ": plays " + trigger);
            }
        }
    }

    /// <summary>
    /// Unity's BoxCollider2D size, which the engine stand-in leaves out (a collider there takes its
    /// object's rect): this object's collider spans the area, and its mouse messages go on to the
    /// target's scripts.
    /// </summary>
    public class ColliderArea : MonoBehaviour
    {
        public GameObject target;

        protected void OnMouseDown()
        {
            Forward("OnMouseDown");
        }

        protected void OnMouseDrag()
        {
            Forward("OnMouseDrag");
        }

        protected void OnMouseUp()
        {
            Forward("OnMouseUp");
        }

        private void Forward(string message)
        {
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(script, null);
                }
            }
        }
    }

    /// <summary>Unity's layout for the ads spacer: its height is the LayoutElement's preferred height.</summary>
    public class PreferredHeight : MonoBehaviour
    {
        protected void Update()
        {
            RectTransform rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, GetComponent<LayoutElement>().preferredHeight);
        }
    }
}
