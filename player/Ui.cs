using ArtColoringBook.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Shorthands for what a scene file holds: named UI objects placed under a parent (position
    /// from the parent's centre, size), with their graphics and buttons.
    /// </summary>
    public static class Ui
    {
        /// <summary>A GameObject under <paramref name="parent"/> (a root when null) at (x, y) with size (w, h).</summary>
        public static GameObject Node(string name, Transform parent, float x, float y, float w, float h)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            RectTransform rt = (RectTransform)go.transform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }

        /// <summary>A scene's root: a 1080x1920 Canvas (tagged when <paramref name="tag"/> is given) with its CanvasScaler, and the scene's main camera.</summary>
        public static Canvas SceneRoot(string name, string tag)
        {
            Camera camera = Scenes.LoginScene.MainCamera();
            GameObject root = Node(name, null, 0, 0, 1080, 1920);
            if (tag != null)
            {
                root.tag = tag;
            }
            Canvas canvas = root.AddComponent<Canvas>();
            canvas.scaleFactor = Game.ScaleFactor();
            canvas.worldCamera = camera;
            root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            return canvas;
        }

        /// <summary>
        /// A scene's root (tagged with its name) holding its <typeparamref name="T"/> controller, the
        /// canvas, and the full-screen container with its background.
        /// </summary>
        public static T Scene<T>(string name, string background) where T : CSceneController
        {
            Canvas canvas = SceneRoot(name, name);
            T scene = canvas.gameObject.AddComponent<T>();
            scene.canvas = canvas;
            GameObject container = Node("Container", canvas.transform, 0, 0, 1080, 1920);
            scene.container = Rect(container);
            Image(Node("Background", container.transform, 0, 0, 1080, 1920), background, Color.white);
            return scene;
        }

        /// <summary>The veil over the whole scene (CSceneManager fades it); transparent, it takes no taps.</summary>
        public static void Veil(CSceneController scene)
        {
            GameObject veil = Node("Veil", scene.transform, 0, 0, 1080, 1920);
            Image(veil, null, Color.black).raycastTarget = false;
            scene.veil = veil.AddComponent<CanvasGroup>();
            scene.veil.alpha = 0f;
            scene.veil.blocksRaycasts = false;
        }

        public static RectTransform Rect(GameObject go)
        {
            return (RectTransform)go.transform;
        }

        /// <summary>An Image; a sprite named <paramref name="sprite"/> when given, else a plain colour.</summary>
        public static Image Image(GameObject go, string sprite, Color color)
        {
            Image image = go.AddComponent<Image>();
            image.color = color;
            if (sprite != null)
            {
                image.sprite = Sprite(sprite);
            }
            return image;
        }

        public static Text Text(string name, Transform parent, float x, float y, float w, float h, string text)
        {
            Text t = Node(name, parent, x, y, w, h).AddComponent<Text>();
            t.text = text;
            t.color = Color.black;
            t.raycastTarget = false;
            return t;
        }

        /// <summary>A button with its Image and a "Text" child; <paramref name="onClick"/> is its scene listener (may be null).</summary>
        public static Button Button(string name, Transform parent, float x, float y, float w, float h, string label, UnityAction onClick)
        {
            GameObject go = Node(name, parent, x, y, w, h);
            Image image = Image(go, null, Color.white);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = image;
            if (label != null)
            {
                Text(name + "Text", go.transform, 0, 0, w, h, label);
            }
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        /// <summary>A sprite over a 1x1 white texture, named as the art it stands for.</summary>
        public static Sprite Sprite(string name)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.white);
            texture.Apply();
            texture.name = name;
            Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// A vertical scroll on <paramref name="go"/> (of the given height) whose content, hung from
        /// its top, stacks its children 20 apart; returns the content.
        /// </summary>
        public static RectTransform ScrollColumn(GameObject go, string contentName, float height)
        {
            RectTransform content = Rect(Node(contentName, go.transform, 0, height / 2f, 1080, 0));
            content.pivot = new Vector2(0.5f, 1f);
            StackLayout column = content.gameObject.AddComponent<StackLayout>();
            column.vertical = true;
            column.fit = true;
            column.spacing = 20;
            Scroll(go, content, true);
            return content;
        }

        /// <summary>A vertical or horizontal ScrollRect on <paramref name="go"/> moving <paramref name="content"/>.</summary>
        public static ScrollRect Scroll(GameObject go, RectTransform content, bool vertical)
        {
            ScrollRect scroll = go.AddComponent<ScrollRect>();
            scroll.content = content;
            scroll.vertical = vertical;
            scroll.horizontal = !vertical;
            return scroll;
        }
    }
}
