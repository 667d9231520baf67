using ArtColoringBook.Core;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using UnityEngine;

namespace ArtColoringBook.Menu
{
    /// <summary>
    /// The "My Works" page: the library's sketches the player has started, with no model of its
    /// own, so it never pages from the server. Its collider takes the taps on its previews.
    /// </summary>
    public class MyCategory : Category
    {
        public CMenuScene scene;

        protected Vector2 pressPosition;

        /// <summary>
        /// Adds every started sketch of the library's pages and of the sketches opened in earlier
        /// runs that is not shown yet, then loads their previews.
        /// </summary>
        public override void OnActive()
        {
            Library library = CController.Instance.User.GetLibrary();
            if (library != null && library.categories != null)
            {
                foreach (Model.Category category in library.categories)
                {
                    if (category != null)
                    {
                        AddStarted(category.images);
                    }
                }
                AddStarted(library.opened);
            }
            base.OnActive();
        }

        private void AddStarted(Sketch[] sketches)
        {
            if (sketches == null)
            {
                return;
            }
            foreach (Sketch sketch in sketches)
            {
                if (CController.Instance.courier.IsStarted(sketch) && !Contains(sketch))
                {
                    Add(sketch);
                }
            }
        }

        /// <summary>
        /// The page may be left before it was ever shown, when it has nothing to clear.
        /// </summary>
        public override void OnInactive()
        {
            if (items == null)
            {
                return;
            }
            base.OnInactive();
        }

        public override void OnImageClicked(PreviewItem sender, Sketch image)
        {
            base.OnImageClicked(sender, image);
            scene.OnImageClick(sender, image);
        }

        private void OnMouseDown()
        {
            pressPosition = Input.mousePosition;
        }

        /// <summary>
        /// A release near the press is a tap: the preview under it loads as in the library.
        /// </summary>
        private void OnMouseUp()
        {
            if (Vector2.Distance(pressPosition, Input.mousePosition) > 10f)
            {
                return;
            }
            PreviewItem item = GetClickedSample(Input.mousePosition) as PreviewItem;
            if (item != null)
            {
                item.Load();
            }
        }
    }
}
