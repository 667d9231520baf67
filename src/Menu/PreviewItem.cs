using System.Collections;
using ArtColoringBook.Coloring;
using ArtColoringBook.Core;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// One sketch preview on a category page; a tap brings the sketch's map and line art into
    /// the library cache and then reports the click.
    /// </summary>
    public class PreviewItem : MonoBehaviour
    {
        public RawImage image;

        public Sketch info;

        public Category.OnImageClick OnClickHandler;

        protected bool ready = false;
        protected bool loading = false;

        public void SetItem(Sketch sketch)
        {
            info = sketch;
            name = "Preview_" + sketch.id;
            ready = false;
        }

        /// <summary>
        /// True once the preview image has been shown.
        /// </summary>
        public bool IsReady()
        {
            return ready;
        }

        /// <summary>
        /// Shows the sketch's preview: the saved one when it exists, else the server's.
        /// </summary>
        public IEnumerator LoadingImageFromLibrary()
        {
            Courier courier = CController.Instance.courier;
            yield return courier.LoadingPreview(info);
            Texture2D texture = courier.RetrieveTexture();
            if (texture != null)
            {
                image.texture = texture;
                ready = true;
            }
        }

        /// <summary>
        /// Loads the preview again, as after the sketch was coloured.
        /// </summary>
        public void UpdatePreview()
        {
            ready = false;
            StartCoroutine(LoadingImageFromLibrary());
        }

        /// <summary>
        /// The preview was tapped; a tap while an earlier one is loading is ignored.
        /// </summary>
        public void Load()
        {
            if (loading)
            {
                return;
            }
            StartCoroutine(Loading());
        }

        /// <summary>
        /// Brings the map and the line art into the library cache unless they are there, then
        /// raises OnClickHandler; without a map the click is dropped.
        /// </summary>
        protected IEnumerator Loading()
        {
            loading = true;
            Library library = CController.Instance.User.GetLibrary();
            Courier courier = CController.Instance.courier;

            if (library.GetMap(info.id) == null)
            {
                yield return courier.LoadingData(info);
                MapBuilder map = courier.RetrieveMapBuilder();
                if (map != null)
                {
                    library.SaveMap(map, info.id);
                }
            }
            if (library.GetTexture(info.id) == null)
            {
                yield return courier.LoadingTexture(info);
                Texture2D texture = courier.RetrieveTexture();
                if (texture != null)
                {
                    library.SetTexture(texture, info.id);
                }
            }
            loading = false;

            if (library.GetMap(info.id) == null)
            {
                Debug.Log("PreviewItem: no map for " + info.id);
                yield break;
            }
            if (OnClickHandler != null)
            {
                OnClickHandler(this, info);
            }
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
