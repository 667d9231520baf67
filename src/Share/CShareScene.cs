/*
 * Runs the share screen for the selected sketch. Loading wires the buttons and lifts the button
 * bar above the ad banner when ads are on. It then builds a preview from the library's shared
 * texture, or from the saved progress composited over the reference, stamps a watermark on it and
 * shows it. Each share button opens the hashtag popup, then a coroutine makes sure an image file
 * exists, attaches the image, copies the hashtag to the clipboard and opens the native share view.
 * Share and gallery-save results close the loading animator and fire a notifier trigger. The
 * closed flag stops a second scene switch.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Sharing;
using VacuumShaders.TextureAdjustments;
using VacuumShaders.TextureExtensions;
using System.Collections;
using ArtColoringBook.Core;
using ArtColoringBook.Menu.Popups;
using System.IO;
using ArtColoringBook.Model;

namespace ArtColoringBook.Share
{
    public class CShareScene : CSceneController
    {
        public CanvasScaler canvasScaler;
        public Animator loading;
        public Animator notifier;
        public HashtagPopup hashtag;


        public Button doneBtn;
        public Button backBtn;
        public Button fbShareBtn;
        public Button instaShareBtn;
        public Button wuShareBtn;
        public Button downloadBtn;
        public Button shareBtn;

        public RectTransform buttonsTransform;
        public RawImage image;
        public Texture2D watermark;
        /// <summary>
        /// Set in OnLoading. Sharing reads sketch.id, so sharing needs loading to have reached that
        /// point.
        /// </summary>
        Sketch sketch;

        string chosenHashtag = string.Empty;
        /// <summary>
        /// Set when a scene switch starts and cleared at the end of OnLoading. While it is true,
        /// LoadMenu and LoadColoring do nothing.
        /// </summary>
        bool closed;

        /// <summary>
        /// Static gallery-save events are subscribed here and removed in OnDisable, so the handlers
        /// stop when this object is disabled.
        /// </summary>
        void OnEnable()
        {
            CaptureAndSaveEventListener.onError += SaveImageToGalleryFailed;
            CaptureAndSaveEventListener.onSuccess += SaveImageToGalleryFinished;
        }
        void OnDisable()
        {
            CaptureAndSaveEventListener.onError -= SaveImageToGalleryFailed;
            CaptureAndSaveEventListener.onSuccess -= SaveImageToGalleryFinished;
        }


        public override Scenes GetName()
        {
            return Scenes.Share;
        }

        public override IEnumerator OnLoading()
        {
            doneBtn.onClick.AddListener(LoadMenu);
            backBtn.onClick.AddListener(LoadColoring);

            fbShareBtn.onClick.AddListener(() => AskHashtag(ShareFB));
            instaShareBtn.onClick.AddListener(() => AskHashtag(ShareInsta));
            wuShareBtn.onClick.AddListener(() => AskHashtag(ShareWhatsUp));
            downloadBtn.onClick.AddListener(Download);
            shareBtn.onClick.AddListener(() => AskHashtag(ShareAny));

            Vector2 bannerSize = AdMobManager.Instance.GetBannerSize();
            // Ratio of real screen height to canvas reference height. E.g. screen 1920 and
            // reference 960 give 2, so a 100 px banner is 50 canvas units and the buttons sit at
            // 150.
            float screenToReferenceAspect = Screen.height / canvasScaler.referenceResolution.y;
            float bannerHeightInCanvasPixels = bannerSize.y / screenToReferenceAspect;

            if (CController.Instance.billing.IsAdsOn)
                buttonsTransform.anchoredPosition = new Vector2(0, bannerHeightInCanvasPixels + 100);
            else buttonsTransform.anchoredPosition = new Vector2(0, 0);

            CUser user = CController.Instance.User;
            Library lib = user.GetLibrary();
            sketch = lib.GetSketch(user.GetSelected());

            // A non-null shared texture is used directly. Otherwise the preview is rebuilt from
            // the courier's stored files.
            Texture2D tex = CController.Instance.User.GetLibrary().GetShared();
            if (tex == null)
            {
                Debug.Log("Uno");
                // Each courier load is followed by RetrieveTexture before the next load starts, so
                // the progress and reference textures are read in that order.
                yield return StartCoroutine(CController.Instance.courier.LoadingProgress(sketch));
                Texture2D progress = CController.Instance.courier.RetrieveTexture();
                Debug.Log("Dos, " + progress);

                yield return StartCoroutine(CController.Instance.courier.LoadingTexture(sketch));
                Texture2D reference = CController.Instance.courier.RetrieveTexture();
                Debug.Log("Tres, " + reference);

                if (progress != null)
                {
                    Debug.Log("Quators TRUE");
                    // The DoPreview shader combines progress (_MainTex) with the reference (_Ref)
                    // into a render texture of the reference's size. ReadPixels copies from
                    // RenderTexture.active, which is why it is set first.
                    Material m = new Material(Shader.Find("Coloring/DoPreview"));
                    m.SetTexture("_Ref", reference);
                    m.SetTexture("_MainTex", progress);
                    RenderTexture screenTexture = new RenderTexture(reference.width, reference.height, 16);
                    screenTexture.Create();
                    RenderTexture.active = screenTexture;
                    Graphics.Blit(progress, screenTexture, m);
                    tex = new Texture2D(reference.width, reference.height);
                    tex.ReadPixels(new Rect(0, 0, screenTexture.width, screenTexture.height), 0, 0);
                    tex.Apply();
                    // Restores the active render target to the main camera's target and frees the
                    // temporary render texture.
                    RenderTexture.active = Camera.main.targetTexture;
                    screenTexture.Release();
                }
                else
                {
                    Debug.Log("Quators FALSE");
                    // Without saved progress, the plain reference is shown.
                    tex = reference;
                }
            }
            Debug.Log("Next");
            // MarkTexture writes into the texture it receives, so the shared or reference texture
            // itself is stamped.
            tex = MarkTexture(tex);
            SetImage(tex);
            Debug.Log("Marked");
            yield return new WaitForEndOfFrame();
            // Clears closed, so the done and back buttons work again once loading finishes.
            closed = false;
            Debug.Log("FINITA!");
        }

        /// <summary>
        /// Keeps the current width and sets height to width-based aspect: a 1000x500 texture gives
        /// a height of half the width.
        /// </summary>
        protected void SetImage(Texture2D tex)
        {
            image.texture = tex;
            RectTransform rt = (RectTransform)image.transform;
            float heightRatio = (float)tex.width / tex.height;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x / heightRatio);
        }


        /// <summary>
        /// Stamps a copy of the watermark into the bottom-right corner, 5 px from the right and
        /// bottom edges. The watermark height is 15% of the texture height and its width keeps the
        /// watermark's aspect. E.g. a 1000 px tall texture and a 400x100 watermark give 150 x 600.
        /// The copy from Instantiate is resized so the watermark asset stays unchanged, and it is
        /// destroyed at the end.
        /// </summary>
        public Texture2D MarkTexture(Texture2D tex)
        {
            int watermarkHeight = Mathf.RoundToInt(tex.height * 0.15f);
            int watermarkWidth = Mathf.RoundToInt(watermarkHeight * ((float)watermark.width / watermark.height));
            Texture2D newWmarkRef = Instantiate(watermark);
            newWmarkRef.ResizePro(watermarkWidth, watermarkHeight, true);

            int rightOffset = 5;
            int bottomOffset = 5;

            int markX = 0;
            int markY = 0;
            for (int x = tex.width - watermarkWidth - rightOffset; x < tex.width - rightOffset; x++)
            {
                for (int y = bottomOffset; y < watermarkHeight + bottomOffset; y++)
                {
                    Color color = newWmarkRef.GetPixel(markX, markY);
                    Color bgColor = tex.GetPixel(x, y);
                    // Pixels that are not fully opaque are treated as white before blending.
                    if (bgColor.a < 1.0f) bgColor = Color.white;
                    // Alpha blending of the watermark over the background, always opaque. E.g. red
                    // at alpha 0.5 over white gives (1, 0.5, 0.5).
                    Color finalColor = new Color(color.r * color.a + bgColor.r * (1f - color.a),
                                                 color.g * color.a + bgColor.g * (1f - color.a),
                                                 color.b * color.a + bgColor.b * (1f - color.a),
                                                 1f);
                    tex.SetPixel(x, y, finalColor);
                    // markX and markY walk the resized watermark in step with x and y; markY
                    // returns to 0 at each new column.
                    markY++;
                }
                markX++;
                markY = 0;
            }
            // Apply uploads the changed pixels before the texture is displayed.
            tex.Apply();
            Destroy(newWmarkRef);
            return tex;
        }

        public override IEnumerator OnUnloading()
        {
            // Announces through CEventCrier that the Share scene is closing. OnLoaded sends the
            // matching open event.
            CEventCrier.Cry(this, CCryEvents.SceneClosed, GetName());
            yield break;
        }

        public override void OnLoaded()
        {
            CEventCrier.Cry(this, CCryEvents.SceneOpen, GetName());
        }

        /// <summary>
        /// Opens the hashtag popup before a share: its Add shares with the popup's hashtag, its
        /// close shares without one.
        /// </summary>
        void AskHashtag(System.Action share)
        {
            // chosenHashtag is set before share runs, because each Share method reads it. The
            // cancel path empties it, so an earlier hashtag is not reused.
            hashtag.Setup(h => { chosenHashtag = h; share(); }, () => { chosenHashtag = string.Empty; share(); });
            hashtag.Open();
        }

        public void ShareAny()
        {
            Share(new ShareSheet(), chosenHashtag);
            // ResultShared is sent as soon as the sharing coroutine starts, not when the user
            // finishes sharing.
            CEventCrier.Cry(this, CCryEvents.ResultShared, CController.Instance.User.GetSelected());
        }
        public void ShareFB()
        {
            Share(new FBShareComposer(), chosenHashtag);
            CEventCrier.Cry(this, CCryEvents.ResultShared, CController.Instance.User.GetSelected());
        }
        /// <summary>
        /// Uses the same generic ShareSheet as ShareAny.
        /// </summary>
        public void ShareInsta()
        {
            Share(new ShareSheet(), chosenHashtag);
            CEventCrier.Cry(this, CCryEvents.ResultShared, CController.Instance.User.GetSelected());
        }
        public void ShareWhatsUp()
        {
            Share(new WhatsAppShareComposer(), chosenHashtag);
            CEventCrier.Cry(this, CCryEvents.ResultShared, CController.Instance.User.GetSelected());
        }

        /// <summary>
        /// Sends fixed messages to the same handlers the gallery-save events use.
        /// </summary>
        public void FinishSuccess()
        {
            SaveImageToGalleryFinished("Successfully Saved!");
        }

        public void FinishFailed()
        {
            SaveImageToGalleryFailed("Failed to save!");
        }
        public void Download()
        {
            // Saves the displayed, already watermarked texture.
            JalleraMediaService.Instance.SaveTexture((Texture2D)image.texture);
        }
        public void LoadMenu()
        {
            // closed is set only when the controller and scene manager exist. If they are missing,
            // the button stays usable.
            if (closed) return;

            if (CController.Instance != null && CController.Instance.sceneManager != null)
            {
                closed = true;
                // LoadMenu clears the shared texture, so the next visit rebuilds the preview.
                // LoadColoring keeps it.
                CController.Instance.RememberImageFinished();
                CController.Instance.User.GetLibrary().ClearShared();
                CController.Instance.sceneManager.LoadMenu();
            }
        }
        public void LoadColoring()
        {
            if (closed) return;

            if (CController.Instance != null && CController.Instance.sceneManager != null)
            {
                closed = true;
                CController.Instance.sceneManager.LoadColoring();
            }
        }

        protected void Share(object _shareSheet, string hashtag = null)
        {
            // The texture shown at the moment of the tap is the one shared.
            StartCoroutine(Sharing(_shareSheet, (Texture2D)image.texture, hashtag));
        }

        protected IEnumerator Sharing(object _shareSheet, Texture2D image, string hashtag)
        {
            // Shows the loading animator and waits 0.25 s. If no preview file exists for the
            // sketch, the image is saved to the share path first.
            yield return new WaitForEndOfFrame();
            loading.SetBool("Open", true);
            yield return new WaitForSeconds(0.25f);
            string path = CController.Instance.courier.GetPreviewPath(sketch.id);
            if (!File.Exists(path))
            {
                path = CController.Instance.courier.GetShareImagePath();
                yield return StartCoroutine(CController.Instance.courier.Saving(image, path));
                yield return new WaitForEndOfFrame();
            }

            // The runtime type of _shareSheet decides which AttachImage cast is used.
            if (_shareSheet is SocialShareComposerBase)			((SocialShareComposerBase)_shareSheet).AttachImage(image);
            if (_shareSheet is FBShareComposer)					((FBShareComposer)_shareSheet).AttachImage(image);
            if (_shareSheet is WhatsAppShareComposer)			((WhatsAppShareComposer)_shareSheet).AttachImage(image);
            if (_shareSheet is ShareSheet)                      ((ShareSheet)_shareSheet).AttachImage(image);
            Debug.Log("Trying to copy hashtag: " + hashtag);
            // The hashtag is copied even when it is empty, as it is after the popup was cancelled.
            UniClipboard.SetText(hashtag);

            NPBinding.UI.SetPopoverPointAtLastTouchPosition();
            // The cast to IShareView throws if the object does not implement it. FinishedSharing
            // then closes the loading animator with a "Done" notice.
            NPBinding.Sharing.ShowView((IShareView)_shareSheet, FinishedSharing);
        }
        /// <summary>
        /// Shares through NativeShare instead of a composer object. A null hashtag leaves the
        /// clipboard untouched.
        /// </summary>
        protected IEnumerator Sharing(Texture2D image, string hashtag, string shareSystem)
        {
            yield return new WaitForEndOfFrame();
            loading.SetBool("Open", true);
            yield return new WaitForSeconds(0.25f);
            string path = CController.Instance.courier.GetPreviewPath(sketch.id);
            if (!File.Exists(path))
            {
                path = CController.Instance.courier.GetShareImagePath();
                yield return StartCoroutine(CController.Instance.courier.Saving(image, path));
                yield return new WaitForEndOfFrame();
            }

            if (hashtag != null) UniClipboard.SetText(hashtag);
            if (shareSystem == string.Empty) NativeShare.ShareTexture(image, string.Empty);
            else NativeShare.ShareTexture(image, shareSystem);
        }



        protected void FinishedSharing(eShareResult res)
        {
            StartCoroutine(NotifyAnimation("Done"));
        }

        void OnShareCompleted(NativeShare.SharingResult result)
        {
            Debug.Log("OnShareCompleted Callback: " + result);

            StartCoroutine(NotifyAnimation("Done"));
        }

        protected void SaveImageToGalleryFinished(string _success)
        {
            Debug.Log("Image saving to the gallery result: " + _success);
            StartCoroutine(NotifyAnimation("Saved"));
        }
        protected void SaveImageToGalleryFailed(string _fail)
        {
            Debug.Log("Image saving to the gallery result: " + _fail);
            StartCoroutine(NotifyAnimation("Failed"));
        }


        /// <summary>
        /// Closes the loading animator, waits 0.25 s, then fires the notifier trigger ("Done",
        /// "Saved" or "Failed").
        /// </summary>
        protected IEnumerator NotifyAnimation(string trigger)
        {
            loading.SetBool("Open", false);
            yield return new WaitForSeconds(0.25f);
            notifier.SetTrigger(trigger);
        }
    }
}
