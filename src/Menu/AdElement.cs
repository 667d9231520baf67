/*
 * Shows one clickable ad image. SetAd stores the id, image path and link and clears ready. The
 * caller then runs the LoadingAd coroutine, which fetches the image through CTextureLoader,
 * applies it if one came back and sets ready in either case. IsReady therefore reports that the
 * attempt has ended, not that it succeeded. A click opens the stored link with
 * Application.OpenURL.
 */
using ArtColoringBook.Utils.Loading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu
{
    public class AdElement : MonoBehaviour
    {
        public Button adBtn;

        public RawImage adImg;

        protected string adUrl;

        protected string texUrl;

        protected int id;

        protected bool ready;

        protected void Start()
        {
            adBtn.onClick.AddListener(OnAdClick);
        }

        public void SetAd(int id, string texPath, string url)
        {
            this.id = id;
            this.adUrl = url;
            this.texUrl = texPath;
            // Cleared so that a caller polling IsReady waits for LoadingAd to finish for the new
            // path.
            ready = false;
        }

        public IEnumerator LoadingAd()
        {
            CTextureLoader loader = new CTextureLoader(this.texUrl);
            yield return loader.Loading();
            Texture2D texture = loader.GetTexture() as Texture2D;
            if (texture != null)
            {
                SetTexture(texture);
            }

            // Set even when no texture came back, so callers never wait forever; in that case the
            // image is left as it was.
            ready = true;
        }

        public bool IsReady()
        {
            return ready;
        }

        public void SetTexture(Texture2D texture)
        {
            adImg.texture = texture;
            // Width over height. Example: 200x400 gives 0.5.
            float aspect = ((float)texture.width) / texture.height;
            Vector2 size;

            RectTransform transform = gameObject.transform as RectTransform;
            // A tall image takes the rect's width. Example: a rect 300 wide and aspect 0.5 give a
            // size of 300x600.
            if (aspect < 1)
            {
                size = new Vector2(transform.rect.width, transform.rect.width / aspect);
            }
            else
            {
                // A square or wide image takes the rect's height. Example: a rect 200 high and
                // aspect 2 give a size of 400x200.
                size = new Vector2(transform.rect.height * aspect, transform.rect.height);
            }

            adImg.transform.GetComponent<RectTransform>().sizeDelta = size;
        }

        public void OnAdClick()
        {
            Application.OpenURL(adUrl);
        }
    }
}
