using System.Collections;
using UnityEngine;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// Base of each scene's controller, found by CSceneManager through the scene's tag; the
    /// manager waits on OnLoading, slides or fades the container in, then calls OnLoaded, and waits
    /// on OnUnloading of the scene being left.
    /// </summary>
    public abstract class CSceneController : MonoBehaviour
    {
        public Canvas canvas;
        public CanvasGroup veil;
        public RectTransform container;

        public abstract Scenes GetName();

        /// <summary>
        /// Prepares the scene while it is still hidden.
        /// </summary>
        public abstract IEnumerator OnLoading();

        /// <summary>
        /// Called once the scene is in view.
        /// </summary>
        public virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Called on the scene being left, after the new one has slid in and before it is
        /// destroyed.
        /// </summary>
        public virtual IEnumerator OnUnloading()
        {
            yield break;
        }

        public Canvas GetCanvas()
        {
            return canvas;
        }

        public CanvasGroup GetVeil()
        {
            return veil;
        }

        public RectTransform GetContainer()
        {
            return container;
        }
    }
}
