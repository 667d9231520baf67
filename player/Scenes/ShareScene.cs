using ArtColoringBook.Menu.Popups;
using ArtColoringBook.Share;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The Share scene on a 1080x1920 canvas: Back and Done at the top, the picture, the share and
    /// download buttons at the bottom (CShareScene lifts them over the banner), the loading and
    /// notifier animators, the hidden hashtag popup, and the veil.
    /// </summary>
    public static class ShareScene
    {
        public static void Build()
        {
            CShareScene scene = Ui.Scene<CShareScene>("ShareScene", "share_background");
            scene.canvasScaler = scene.GetComponent<CanvasScaler>();
            scene.watermark = Watermark();
            Transform c = scene.container;

            GameObject top = Ui.Node("TopBar", c, 0, 880, 1080, 160);
            scene.backBtn = Ui.Button("BackButton", top.transform, -420, 0, 200, 120, "Back", null);
            Ui.Text("Title", top.transform, 0, 0, 500, 120, "Share");
            scene.doneBtn = Ui.Button("DoneButton", top.transform, 420, 0, 200, 120, "Done", null);

            scene.image = Ui.Node("Picture", c, 0, 250, 900, 900).AddComponent<RawImage>();

            // The buttons panel sits on the bottom edge (pivot at its bottom); its anchoredPosition
            // is its height above that edge.
            GameObject bottom = Ui.Node("Bottom", c, 0, -960, 1080, 0);
            GameObject buttons = Ui.Node("Buttons", bottom.transform, 0, 0, 1080, 400);
            scene.buttonsTransform = Ui.Rect(buttons);
            scene.buttonsTransform.pivot = new Vector2(0.5f, 0f);
            Transform b = buttons.transform;
            scene.fbShareBtn = Ui.Button("FacebookButton", b, -350, 100, 300, 150, "Facebook", null);
            scene.instaShareBtn = Ui.Button("InstagramButton", b, 0, 100, 300, 150, "Instagram", null);
            scene.wuShareBtn = Ui.Button("WhatsAppButton", b, 350, 100, 300, 150, "WhatsApp", null);
            scene.shareBtn = Ui.Button("ShareButton", b, -260, -100, 480, 150, "Share", null);
            scene.downloadBtn = Ui.Button("DownloadButton", b, 260, -100, 480, 150, "Download", null);

            scene.loading = Ui.Node("Loading", c, 0, 0, 400, 200).AddComponent<Animator>();

            scene.notifier = Ui.Node("Notifier", c, 0, -300, 600, 150).AddComponent<Animator>();

            scene.hashtag = HashtagPopup(c);

            Ui.Veil(scene);
        }

        /// <summary>The watermark placeholder: blank, one half-transparent grey, 2:1.</summary>
        private static Texture2D Watermark()
        {
            Texture2D texture = new Texture2D(200, 100);
            Color[] pixels = new Color[200 * 100];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
            texture.SetPixels(pixels);
            texture.Apply();
            texture.name = "watermark";
            return texture;
        }

        /// <summary>The hashtag popup, hidden: its hashtag, Add and close buttons.</summary>
        private static HashtagPopup HashtagPopup(Transform parent)
        {
            GameObject go = Ui.Node("HashtagPopup", parent, 0, 0, 900, 600);
            Ui.Image(go, "popup_background", Color.white);
            HashtagPopup popup = go.AddComponent<HashtagPopup>();
            popup.hashtag = "#ColouringBook";
            Ui.Text("HashtagText", go.transform, 0, 100, 800, 100, popup.hashtag);
            popup.add = Ui.Button("HashtagAddButton", go.transform, 0, -150, 500, 120, "Add", null);
            popup.closeButton = Ui.Button("HashtagCloseButton", go.transform, 400, 250, 80, 80, "X", null);
            go.SetActive(false);
            return popup;
        }
    }
}
