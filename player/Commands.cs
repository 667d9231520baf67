/*
 * Turns one typed line into an engine action and returns the console text it produced. Run wraps
 * Execute in Capture, which swaps Console.Out for a synchronized StringWriter so the command's
 * messages, the game's log and any error end up in one string. Execute splits the line into words
 * and dispatches on the first. Actions go through Settled, which writes the action's line and then
 * runs SettleFrames frames through Game.Frames. Objects are resolved by Get and Find on top of
 * Runtime.Find, and Num, Xy and Hex format values culture-invariantly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The typed commands. Each returns everything printed meanwhile, the game's log included; an
    /// action (click, tap, tapon, drag, scroll, pick) runs its frames and SettleFrames more so its
    /// effects show, wait runs frames, and ls, shot and scene only look. A NAME is an active
    /// object's name, optionally "#N" for the N-th (from 0) with that name, depth first.
    /// </summary>
    public static class Commands
    {
        /// <summary>Frames run after each action.</summary>
        public static int SettleFrames = 3;

        /// <summary>Frames a drag takes between press and release when not given.</summary>
        public const int DragFrames = 10;

        /// <summary>
        /// Printed for an unknown command word and appended to the too-few-arguments error.
        /// </summary>
        public const string Help = "commands: click NAME | tap X Y | tapon NAME | drag X1 Y1 X2 Y2 [FRAMES] | scroll NAME X Y"
            + " | pick R G B | wait SECONDS | ls [NAME] | shot NAME FILE | scene | quit";

        /// <summary>Set by quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one command line and returns what was printed.</summary>
        public static string Run(string line)
        {
            // Execute's returned text is written into the captured console, so it lands after
            // anything the command printed while it ran.
            return Capture(() => Console.Out.Write(Execute(line)));
        }

        /// <summary>
        /// Runs the action with the console captured and returns the text. The capture is
        /// synchronized, as a server thread in the same process may log to it meanwhile.
        /// </summary>
        public static string Capture(Action action)
        {
            // The previous writer is kept so the finally block can restore it even when the action
            // throws.
            TextWriter old = Console.Out;
            StringWriter text = new StringWriter();
            // Writes from another thread go through the same synchronized wrapper, so each write
            // is made under the wrapper's lock.
            TextWriter shared = TextWriter.Synchronized(text);
            Console.SetOut(shared);
            try
            {
                action();
            }
            catch (Exception e)
            {
                // An exception becomes an error line in the returned text instead of escaping, and
                // output printed before the throw stays.
                shared.WriteLine("error: " + e.Message);
            }
            finally
            {
                Console.SetOut(old);
            }
            // Reading under the wrapper's lock keeps the read from overlapping a write the wrapper
            // is still making.
            lock (shared)
            {
                return text.ToString();
            }
        }

        private static string Execute(string line)
        {
            // A null separator splits on any whitespace and drops empty entries, so "tap   10 20"
            // gives three words; rest rejoins the arguments with single spaces.
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines, and lines whose first word starts with '#', are comments that print
            // nothing.
            if (w.Length == 0 || w[0].StartsWith("#", StringComparison.Ordinal))
            {
                return string.Empty;
            }
            string rest = string.Join(" ", w.Skip(1));
            switch (w[0])
            {
                case "click":
                    return Settled(Click(rest));
                case "tap":
                    // Need counts the command word too, so tap needs two numbers; a malformed
                    // number throws from float.Parse and shows up as an error line.
                    Need(w, 3);
                    return Settled(Tap(new Vector2(Num(w[1]), Num(w[2]))));
                case "tapon":
                    // tapon taps the centre of the object's screen rect, so it takes the same path
                    // as a tap at coordinates.
                    return Settled(Tap(Runtime.ScreenRect(Ui.Rect(Get(rest))).center));
                case "drag":
                    Need(w, 5);
                    // The optional fifth argument is truncated to an int, so "drag 0 0 100 0 7.9"
                    // takes 7 steps.
                    return Settled(Drag(new Vector2(Num(w[1]), Num(w[2])), new Vector2(Num(w[3]), Num(w[4])), w.Length > 5 ? (int)Num(w[5]) : DragFrames));
                case "scroll":
                    Need(w, 4);
                    // The name may contain spaces: it is every word between the command and the
                    // last two numbers, so "scroll My List 0 1" scrolls "My List" to 0,1.
                    return Settled(Scroll(string.Join(" ", w.Skip(1).Take(w.Length - 3)), Num(w[w.Length - 2]), Num(w[w.Length - 1])));
                case "pick":
                    Need(w, 4);
                    return Settled(Pick(Num(w[1]), Num(w[2]), Num(w[3])));
                case "wait":
                    Need(w, 2);
                    // Seconds become whole frames, rounded up; subtracting 1e-4 keeps a quotient
                    // that lands just above an integer, such as 5.00001, at 5 frames rather than
                    // 6.
                    Game.Frames((int)Math.Ceiling(Num(w[1]) / Runtime.DeltaTime - 1e-4));
                    return string.Empty;
                case "ls":
                    return List(rest);
                case "shot":
                    Need(w, 3);
                    // As with scroll, the name is all the middle words and the file is only the
                    // last word, so the file path cannot contain spaces.
                    return Shot(string.Join(" ", w.Skip(1).Take(w.Length - 2)), w[w.Length - 1]);
                case "scene":
                    return SceneManager.GetActiveScene().name + "\n";
                case "quit":
                    // Only sets the flag; Program's read loop checks it before reading the next
                    // line.
                    QuitRequested = true;
                    return string.Empty;
                default:
                    return Help + "\n";
            }
        }

        /// <summary>Runs the settling frames after an action; what they print follows the action's own line.</summary>
        private static string Settled(string said)
        {
            // The action's line is written before the frames run, so it comes ahead of whatever
            // those frames log; returning empty keeps Run from writing it a second time.
            Console.Out.Write(said);
            Game.Frames(SettleFrames);
            return string.Empty;
        }

        // ===== actions =====

        private static string Click(string name)
        {
            // Get throws when no active object matches, so only a missing Button component is
            // reported here.
            Button button = Get(name).GetComponent<Button>();
            if (button == null)
            {
                return name + " has no Button\n";
            }
            return Press(button);
        }

        /// <summary>Clicks the button when it is active and interactable, saying so before its effects print.</summary>
        private static string Press(Button button)
        {
            if (!button.IsActive() || !button.IsInteractable())
            {
                return button.name + " is not interactable\n";
            }
            // Printed before Click so the logs of the button's handlers follow it.
            Console.Out.Write("clicked " + button.name + "\n");
            button.Click();
            return string.Empty;
        }

        /// <summary>
        /// Press and release at the point over two frames (the collider under it gets the mouse
        /// messages); a press and release on the same UI button also clicks it, as Unity's event
        /// system does.
        /// </summary>
        private static string Tap(Vector2 point)
        {
            Console.Out.Write("tap " + Xy(point) + "\n");
            // The button is looked up before the press and again after the release, and it is
            // clicked only when both lookups give the same button; a press that hides or replaces
            // the button therefore does not click.
            Button pressed = ButtonAt(point);
            // The press happens in one frame and the release in the next, so down and up handlers
            // each run in their own frame.
            Runtime.SetPointer(point, true);
            Game.Frames(1);
            Runtime.SetPointer(point, false);
            Game.Frames(1);
            return pressed != null && pressed == ButtonAt(point) ? Press(pressed) : string.Empty;
        }

        private static string Drag(Vector2 from, Vector2 to, int frames)
        {
            Console.Out.Write("drag " + Xy(from) + " -> " + Xy(to) + " in " + frames + " frames\n");
            // The pointer goes down at the start and moves 1/frames of the way each frame. With 10
            // frames from 0,0 to 100,0 it sits at 10,0, 20,0 … 100,0, and the whole drag takes
            // frames + 2 frames. With 0 or fewer frames the loop is skipped and the release
            // happens at the end point.
            Runtime.SetPointer(from, true);
            Game.Frames(1);
            for (int i = 1; i <= frames; i++)
            {
                Runtime.SetPointer(Vector2.Lerp(from, to, (float)i / frames), true);
                Game.Frames(1);
            }
            Runtime.SetPointer(to, false);
            Game.Frames(1);
            return string.Empty;
        }

        private static string Scroll(string name, float x, float y)
        {
            ScrollRect scroll = Get(name).GetComponent<ScrollRect>();
            if (scroll == null)
            {
                return name + " has no ScrollRect\n";
            }
            // The reported position is read back from the ScrollRect after the assignment rather
            // than echoed from the arguments.
            scroll.normalizedPosition = new Vector2(x, y);
            return "scrolled " + name + " to " + Xy(scroll.normalizedPosition) + "\n";
        }

        private static string Pick(float r, float g, float b)
        {
            // The colour is set on the first receiver found in the scene rather than by pointing
            // at the wheel.
            ExampleColorReceiver wheel = Object.FindObjectOfType<ExampleColorReceiver>();
            if (wheel == null)
            {
                return "no colour wheel in this scene\n";
            }
            // Arguments are 0–255 channels and the colour is opaque, so "pick 255 128 0" prints
            // #FF8000.
            wheel.color = new Color(r / 255f, g / 255f, b / 255f, 1f);
            return "picked " + Hex(wheel.color) + "\n";
        }

        /// <summary>Writes the named RawImage's texture as a PNG file.</summary>
        private static string Shot(string name, string file)
        {
            RawImage raw = Get(name).GetComponent<RawImage>();
            if (raw == null || raw.texture == null)
            {
                return name + " shows no texture\n";
            }
            // A Texture2D is encoded as it is. A RenderTexture is first copied into a new
            // Texture2D of the same size by making it the active target and reading its pixels,
            // and then the previous target is restored. Any other kind of texture leaves texture
            // null.
            Texture2D texture = raw.texture as Texture2D;
            RenderTexture render = raw.texture as RenderTexture;
            if (render != null)
            {
                RenderTexture old = RenderTexture.active;
                RenderTexture.active = render;
                texture = new Texture2D(render.width, render.height);
                texture.ReadPixels(new Rect(0, 0, render.width, render.height), 0, 0);
                texture.Apply();
                RenderTexture.active = old;
            }
            if (texture == null)
            {
                return name + " shows a texture that cannot be saved\n";
            }
            // The file's directory is created first, so a path into a new folder works; the
            // printed size is that of the encoded texture.
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(file, texture.EncodeToPNG());
            return "saved " + file + " (" + texture.width + "x" + texture.height + ")\n";
        }

        // ===== ls =====

        /// <summary>The active objects from the scene roots (or from NAME) as an indented tree.</summary>
        private static string List(string name)
        {
            StringBuilder text = new StringBuilder();
            if (name.Length > 0)
            {
                // With a name, only that object's subtree is listed, and an unknown name throws
                // through Get.
                Tree(Get(name), 0, text);
            }
            else
            {
                foreach (GameObject root in Runtime.SceneRoots())
                {
                    Tree(root, 0, text);
                }
            }
            return text.ToString();
        }

        private static void Tree(GameObject go, int depth, StringBuilder text)
        {
            // An inactive object is dropped together with all of its children, whether or not they
            // are active themselves.
            if (!go.activeSelf)
            {
                return;
            }
            // Two spaces per depth level, so a root's grandchild is indented four spaces.
            text.Append(' ', depth * 2).Append(go.name).Append(Describe(go)).Append('\n');
            foreach (Transform child in go.transform)
            {
                Tree(child.gameObject, depth + 1, text);
            }
        }

        /// <summary>The short description of an object's components that matter on screen.</summary>
        public static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            if (go.tag != "Untagged")
            {
                parts.Add("tag=" + go.tag);
            }
            bool placed = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                // Disabled behaviours are left out, except graphics, which are still listed and
                // marked hidden.
                if (c is Behaviour b && !b.enabled && !(c is Graphic))
                {
                    continue;
                }
                // Cases are tried in order, so the UI and engine types listed first never reach
                // the game-script case at the end.
                switch (c)
                {
                    case Text t:
                        parts.Add("\"" + t.text + "\"");
                        break;
                    case RawImage r:
                        // Shows the texture size, or none, and adds the tint only when it isn't
                        // white.
                        parts.Add("raw " + (r.texture != null ? r.texture.width + "x" + r.texture.height : "none") + (r.color != Color.white ? " " + Hex(r.color) : string.Empty) + (r.enabled ? string.Empty : " hidden"));
                        placed = true;
                        break;
                    case Image i:
                        // Shows the sprite name, or the colour when no sprite is set.
                        parts.Add("img " + (i.sprite != null ? i.sprite.name : Hex(i.color)) + (i.enabled ? string.Empty : " hidden"));
                        break;
                    case Button button:
                        parts.Add(button.IsInteractable() ? "button" : "button(off)");
                        placed = true;
                        break;
                    case Animator a:
                        parts.Add("anim{" + string.Join(",", a.Values.Select(v => v.Key + "=" + v.Value)) + "}" + (a.PlayedState != null ? " state=" + a.PlayedState : string.Empty));
                        break;
                    case CanvasGroup g:
                        parts.Add("alpha=" + g.alpha.ToString("0.##", CultureInfo.InvariantCulture) + (g.interactable ? string.Empty : " noninteractable"));
                        break;
                    case Canvas canvas:
                        parts.Add("canvas x" + canvas.scaleFactor.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                    case ScrollRect s:
                        parts.Add("scroll " + Xy(s.normalizedPosition));
                        break;
                    case BoxCollider2D _:
                        parts.Add("collider");
                        placed = true;
                        break;
                    case MonoBehaviour mb when IsGameType(mb):
                        parts.Add("[" + mb.GetType().Name + "]");
                        break;
                }
            }
            // Only objects with a raw image, button or collider get a screen position: the centre
            // and size of their rect, rounded to one decimal.
            if (placed)
            {
                Rect r = Runtime.ScreenRect((RectTransform)go.transform);
                parts.Add("@" + Xy(r.center) + " " + Num(r.width) + "x" + Num(r.height));
            }
            // Each part is preceded by two spaces, so the result can be appended straight after
            // the object's name.
            return parts.Count == 0 ? string.Empty : "  " + string.Join("  ", parts);
        }

        /// <summary>The game's own scripts and the vendor stand-ins (not the engine's or the player's parts).</summary>
        private static bool IsGameType(MonoBehaviour mb)
        {
            // A component from any assembly other than the two named here counts as a game script
            // and is shown by its type name.
            string assembly = mb.GetType().Assembly.GetName().Name;
            return assembly != "UnityEngine" && assembly != "Player";
        }

        // ===== lookups and formats =====

        /// <summary>The active object with the name (NAME or NAME#N), or null.</summary>
        public static GameObject Find(string name)
        {
            int index = 0;
            // Only the last '#' counts, and only when at least one character comes before it and
            // an integer follows it. So "Item#2" finds the third "Item", while "#2" and "Item#x"
            // are looked up whole.
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
            {
                index = n;
                name = name.Substring(0, hash);
            }
            return Runtime.Find(name, index);
        }

        private static GameObject Get(string name)
        {
            if (name.Length == 0)
            {
                // Thrown messages reach the user as Capture's error line.
                throw new ArgumentException("a NAME is needed");
            }
            GameObject go = Find(name);
            if (go == null)
            {
                throw new ArgumentException("no active object named " + name);
            }
            return go;
        }

        /// <summary>The UI button that a press at the point reaches: the topmost graphic's, if it is in one.</summary>
        private static Button ButtonAt(Vector2 point)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = point }, hits);
            // Only the first raycast hit counts. Its Button is taken from the hit object or from
            // the nearest ancestor that has one, so a press on a button's label still finds the
            // button.
            return hits.Count == 0 ? null : hits[0].gameObject.GetComponentInParent<Button>();
        }

        private static void Need(string[] words, int count)
        {
            if (words.Length < count)
            {
                throw new ArgumentException("too few arguments; " + Help);
            }
        }

        private static float Num(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Num(float value)
        {
            // Rounds to one decimal with '.' as the separator: 12.34 prints 12.3 and 5 prints 5.
            return Math.Round(value, 1).ToString(CultureInfo.InvariantCulture);
        }

        private static string Xy(Vector2 v)
        {
            return Num(v.x) + "," + Num(v.y);
        }

        private static string Hex(Color c)
        {
            // Each channel is clamped to 0..1 and scaled to two hex digits. Alpha is added only
            // when it is below 1, so opaque red prints #FF0000 and half-transparent red prints
            // #FF000080.
            Func<float, string> b = f => ((int)Math.Round(Mathf.Clamp01(f) * 255)).ToString("X2");
            return "#" + b(c.r) + b(c.g) + b(c.b) + (c.a < 1f ? b(c.a) : string.Empty);
        }
    }
}
