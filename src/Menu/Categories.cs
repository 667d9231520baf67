/*
 * Builds the main swipeable rack of categories from a Library. For each category model it creates
 * a Category shelf in racksTransform and a title label in labelsTransform, wraps them in a rack
 * prefab and keeps that rack as instance. The overridden base hooks block dragging and interaction
 * until the current category is Ready, and raise CategoryChange only when the index really
 * changes. They also load the preview item under the pointer on select and clamp the label strip
 * offsets. Image clicks from every category are passed on to the menu scene.
 */
using ArtColoringBook.Core;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu
{
    public class Categories : Racks
    {

        /// <summary>
        /// Stop, the drag hooks and GetPositionForLabel read instance without a null check, so Load
        /// must run before them.
        /// </summary>
        public void Load(Library library)
        {
            instance = GenerateRack(library);
        }

        public void UpdatePreview()
        {
            if (instance != null && instance.shelfs.Length > 0)
            {
                for (int i = 0; i < instance.shelfs.Length; i++)
                {
                    ((Category)instance.shelfs[i]).UpdatePreview();
                }
            }
        }

        public void Stop()
        {
            StopAllCoroutines();
            // Stops this rack's coroutines and each category's, including any preview loading
            // started by Category.OnActive.
            for (int i = 0; i < instance.shelfs.Length; i++)
            {
                ((Category)instance.shelfs[i]).StopAllCoroutines();
            }
        }

        public void Launch()
        {
            // Calls the base handler directly, skipping this class's override, so the current
            // index is applied without raising CategoryChange.
            base.OnCurrentChange(current);
        }

        protected override float GetScaleFactor()
        {
            return scene.GetCanvas().scaleFactor;
        }

        /// <summary>
        /// Both hooks return false while the current category's Ready is false, which holds from
        /// its creation until its first load finishes.
        /// </summary>
        protected override bool IsInterractable(Vector2 change)
        {
            return ((Category)instance.shelfs[current]).Ready;
        }

        protected override bool IsDraggable()
        {
            return ((Category)instance.shelfs[current]).Ready;
        }

        protected override Rack GenerateRack(object data)
        {
            Library library = (Library)data;
            List<Shelf> shelfs = new List<Shelf>();
            List<Label> labels = new List<Label>();

            for (int i = 0; i < library.categories.Length; i++)
            {
                Model.Category category = library.categories[i];
                shelfs.Add(CreateCategory(category));
                // The shelf and the label are added at the same index, so one index selects both.
                labels.Add(CreateLabel(category.title, category.premium));
            }

            GameObject obj = GameObject.Instantiate(CController.Instance.stock.rackPrefab, transform);
            Rack categoriesRack = obj.GetComponent<Rack>();
            // The shelves and labels are already parented under racksTransform and
            // labelsTransform; Init only links them to the new rack.
            categoriesRack.Init("Main", shelfs.ToArray(), labels.ToArray());

            return categoriesRack;
        }

        private Shelf CreateCategory(Model.Category categoryModel)
        {
            GameObject obj = GameObject.Instantiate(CController.Instance.stock.category.gameObject, racksTransform);
            RectTransform transform = (RectTransform)obj.transform;
            // Scale 1 and z 0 are set, and the width is set to this object's rect width on both
            // the rect and the LayoutElement, so a layout group keeps each shelf exactly that
            // wide.
            obj.transform.localScale = new Vector3(1, 1, 1);
            transform.anchoredPosition3D = new Vector3(transform.anchoredPosition.x, transform.anchoredPosition.y, 0);
            transform.sizeDelta = new Vector2(((RectTransform)this.transform).rect.width, transform.sizeDelta.y);
            obj.GetComponent<LayoutElement>().preferredWidth = ((RectTransform)this.transform).rect.width;
            Category category = obj.GetComponent<Category>();
            category.SetModel(categoryModel);
            // Every category's clicks arrive at OnImageClick; scene must be a CMenuScene there, or
            // the cast throws.
            category.OnImageClickHandler += OnImageClick;
            return category;
        }

        public void OnImageClick(PreviewItem sender, Sketch image)
        {
            ((CMenuScene)scene).OnImageClick(sender, image);
        }

        private Label CreateLabel(string name, bool premium)
        {
            GameObject obj = GameObject.Instantiate(CController.Instance.stock.label.gameObject, labelsTransform);
            obj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform transform = (RectTransform)obj.transform;
            transform.anchoredPosition3D = new Vector3(transform.anchoredPosition.x, transform.anchoredPosition.y, 0);
            Label label = obj.GetComponent<Label>();
            label.SetLabel(name);
            label.SetPremium(premium);

            return label;
        }

        protected override void OnCurrentChange(int newCurrent, bool silent = false)
        {
            int previous = current;
            // The base call is made silent when the index does not change.
            base.OnCurrentChange(newCurrent, silent || current == newCurrent);
            if (previous == newCurrent)
            {
                return;
            }

            // Reads current after the base call and sends the GameObject name of the category now
            // shown.
            CEventCrier.Cry(this, CCryEvents.CategoryChange, ((Category)instance.shelfs[current]).name);
        }

        protected override void Select()
        {
            if (instance == null)
            {
                return;
            }
            // A null sample means nothing was hit, and nothing is loaded.
            MonoBehaviour element = instance.shelfs[current].GetClickedSample(Input.mousePosition);
            PreviewItem item = (PreviewItem)element;
            if (item != null)
            {
                item.Load();
            }
        }

        protected override float FixLabelPosition(float newValue)
        {
            float max = 0;
            // min is the most negative offset allowed: the strip width minus its left padding
            // minus the view width. Example: strip 1000, padding 20 and view 400 give min -580, so
            // offsets are clamped to the range -580 to 0. If the strip is narrower than the view,
            // min is positive and the max check, which runs last, forces the offset to 0.
            float min = -(labelsTransform.rect.width - labelsTransform.GetComponent<HorizontalLayoutGroup>().padding.left - ((RectTransform)transform).rect.width);
            if (newValue < min)
            {
                newValue = min;
            }

            if (newValue > max)
            {
                newValue = max;
            }

            return newValue;
        }

        protected override float GetPositionForLabel(int index)
        {
            // Out-of-range indexes are clamped to the first or the last label.
            if (index < 0)
            {
                index = 0;
            }

            if (index >= instance.labels.Length)
            {
                index = instance.labels.Length - 1;
            }

            RectTransform transform = (RectTransform)this.transform;
            float labelPosition = GetLabelPositionInTransform(index);
            // Example: a label position of 600, a view 400 wide and a label 100 wide give 600 -
            // (200 - 50) = 450, which is returned as -450, within the range that FixLabelPosition
            // allows.
            labelPosition -= transform.rect.width / 2 - instance.labels[index].GetSize().x / 2;

            return -labelPosition;
        }
    }
}
