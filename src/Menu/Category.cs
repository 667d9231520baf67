/*
 * A single category page. It holds a category model, fetches that category's sketch list from the
 * server, and shows the sketches as preview items placed in MenuElement rows under Content.
 * OnActive starts a load that fetches the list if needed, adds a batch of up to loadLimit previews
 * and then loads their images one by one. Scrolling to the bottom adds the next batch and fetches
 * another page when few sketches remain. The busy and Ready flags keep these loads from
 * overlapping. OnInactive destroys all previews and rows.
 */
using ArtColoringBook.Core;
using ArtColoringBook.Model;
using ArtColoringBook.Utils.Loading;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ThreadPriority = UnityEngine.ThreadPriority;
using ArtColoringBook.JSON;
using System;
using Object = UnityEngine.Object;

namespace ArtColoringBook.Menu
{
    public class Category : Utils.Shelf
    {

        public RectTransform Content;

        public Category.OnImageClick OnImageClickHandler;

        /// <summary>
        /// False from Awake until the first Loading run finishes, and false again during any later
        /// run.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// elements holds the rows and items holds the previews in the order they were added, so
        /// items.Count is also the model index of the next sketch to show.
        /// </summary>
        protected List<MenuElement> elements;
        protected List<PreviewItem> items;

        protected bool loaded;
        protected bool active;
        /// <summary>
        /// busy stays true while LoadingPreviews or LoadingNext runs, so scroll events cannot start
        /// a second load on top of it.
        /// </summary>
        protected bool busy;

        /// <summary>
        /// The largest number of previews added per batch, and also the count of unshown sketches
        /// below which another page is fetched.
        /// </summary>
        protected int loadLimit = 9;

        public ArtColoringBook.Model.Category model;

        private void Awake()
        {
            elements = new List<MenuElement>();
            items = new List<PreviewItem>();
            loaded = false;
            Ready = false;
        }

        private void Start()
        {
            ScrollRect rect = GetComponent<ScrollRect>();
            if (rect != null)
            {
                // A ScrollRect's vertical normalized position is 0 at the bottom, so reaching the
                // bottom triggers the next batch in OnEvent.
                rect.onValueChanged.AddListener(OnEvent);
            }
        }
        public bool Contains(Sketch image)
        {
            foreach (PreviewItem item in items)
            {
                // Matches by sketch id among the loaded previews only, not among every sketch in
                // the model.
                if (item.info.id == image.id)
                {
                    return true;
                }
            }

            return false;
        }
        private void OnEvent(Vector2 position)
        {
            // Runs on every scroll change; the flags keep a batch from starting while the page is
            // inactive, before the first load is done, or while another load is running.
            if (position.y <= 0 && active && Ready && !busy)
            {
                StartCoroutine(LoadingNext(model, true));
            }
        }

        public void SetModel(ArtColoringBook.Model.Category categoryModel)
        {
            this.model = categoryModel;
        }

        public void Add(ArtColoringBook.Model.Sketch image)
        {
            AddPreview(GeneratePreview(image));
        }

        public void UpdatePreview()
        {
            foreach(PreviewItem item in items)
            {
                item.UpdatePreview();
            }
        }

        public override void OnActive()
        {
            active = true;
            StartCoroutine("LoadingPreviews");
        }

        public override void OnInactive()
        {
            active = false;
            // Coroutines are stopped before the lists are cleared, so a running load cannot add
            // previews to lists that are being emptied.
            StopAllCoroutines();
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Destroy();
            }

            items = new List<PreviewItem>();
            // samples is reset together with items, so the shelf no longer holds the destroyed
            // previews.
            samples = items.ToArray();
            for (int i = 0; i < elements.Count; i++)
            {
                Destroy(elements[i].gameObject);
            }

            elements = new List<MenuElement>();
            // loaded and model.images are kept, so if the model still has sketches, the next
            // OnActive rebuilds the previews from the first sketch without a new request.
            CController.Instance.courier.Restart();
            CController.Instance.server.Restart();
        }

        protected IEnumerator LoadingPreviews()
        {
            busy = true;
            // Runs only when the page is empty, which means a fresh category or one cleared by
            // OnInactive.
            if (model != null && items.Count == 0)
            {
                // A request is made when nothing has been fetched yet or the fetched list is
                // empty; otherwise the first batch comes straight from the model.
                if (!loaded || model.images == null || model.images.Length == 0)
                {
                    yield return StartCoroutine(Loading(model));
                } else
                {
                    AddImagesFromModel(model);
                }
            }

            // Also runs when previews already existed, so images that were left unready still get
            // loaded.
            yield return StartCoroutine(LoadingImagesFromLibrary());
            busy = false;
        }

        protected IEnumerator Loading(ArtColoringBook.Model.Category model)
        {
            Ready = false;
            CategoriesIdResponse response = null;
            int count = 0;
            // Makes up to five requests. Example: three null responses followed by an answer make
            // four calls. If all five fail, the page still becomes Ready and shows whatever
            // sketches the model already holds.
            while (response == null && count < 5)
            {
                // Filtered categories are requested by code, the others by id.
                if (model.filter)
                {
                    Debug.Log("Loading:" + model.code);
                    yield return StartCoroutine(CController.Instance.server.RequestingCategory(model.code));
                }
                else
                {
                    Debug.Log("Loading:" + model.id);
                    yield return StartCoroutine(CController.Instance.server.RequestingCategory(model.id));
                }
                response = CController.Instance.server.RetrieveCategoryResponse();
                count++;
            }

            if (response != null)
            {
                model.LoadImages(response);
            }

            loaded = true;
            AddImagesFromModel(model);
            Ready = true;
        }

        protected IEnumerator LoadingNext(ArtColoringBook.Model.Category model, bool next)
        {
            if (busy || !Ready)
            {
                yield break;
            }

            busy = true;
            // A page is fetched only when a next link exists and fewer than loadLimit loaded
            // sketches remain unshown. Example: 18 sketches with 9 shown leave 9, so there is no
            // request; after that batch 0 remain, so model.next is fetched.
            if (model.images.Length - items.Count < loadLimit && !string.IsNullOrEmpty(model.next))
            {
                if (next)
                {
                    yield return StartCoroutine(CController.Instance.server.RequestingBareCategory(model.next));
                }else
                {
                    yield return StartCoroutine(CController.Instance.server.RequestingBareCategory(model.previous));
                }

                CategoriesIdResponse response = CController.Instance.server.RetrieveCategoryResponse();
                if (response != null)
                {
                    model.LoadAddImages(response);
                }
            }
            int startingIndex = items.Count;
            // The next batch is added even when no page was fetched, as long as the model still
            // has unshown sketches.
            AddImagesFromModel(model);

            // Walks every preview from the start and skips the ready ones, so the new previews,
            // and any still unready, get loaded.
            yield return StartCoroutine(LoadingImagesFromLibrary(0, 1));
            busy = false;
        }

        protected IEnumerator LoadingImagesFromLibrary(int index = 0, int multiple = 1)
        {
            // Images load one at a time; each preview's coroutine finishes before the next one
            // begins.
            for (int i = index; i < items.Count; i += multiple)
            {
                float time = Time.realtimeSinceStartup;

                if (items[i].IsReady())
                {
                    continue;
                }
                Debug.Log(i + ". Load Item: " + items[i].name);

                yield return StartCoroutine(items[i].LoadingImageFromLibrary());
                Debug.Log("Courier Load Time " + (Time.realtimeSinceStartup - time));
            }
        }

        protected void AddImagesFromModel(ArtColoringBook.Model.Category model)
        {
            if (model.images != null)
            {
                // Example: with 20 sketches and 9 previews, indexes 9 to 17 are added; with 12
                // sketches, only 9 to 11.
                int start = items.Count;
                int cellIndex = elements.Count == 0 || elements[elements.Count - 1].Closed ? 0 : 1;
                for (int index = start; index < start + loadLimit; index++)
                {
                    if((index) > model.images.Length - 1)
                    {
                        break;
                    }
                    if(cellIndex >= 2)
                    {
                        cellIndex = 0;
                    }
                    Add(model.GetSketch(index));
                    cellIndex++;
                }

            }
        }

        protected virtual PreviewItem GeneratePreview(ArtColoringBook.Model.Sketch img)
        {
            GameObject go = UnityEngine.Object.Instantiate(CController.Instance.stock.previewElement.gameObject);
            PreviewItem item = go.GetComponent<PreviewItem>();
            item.SetItem(img);
            items.Add(item);

            // samples is rebuilt on every add, so it always mirrors items.
            samples = items.ToArray();
            // Clicks pass through OnImageClicked to OnImageClickHandler, which Categories sets to
            // forward them to the menu scene.
            item.OnClickHandler += OnImageClicked;
            return item;
        }

        public delegate void OnImageClick(PreviewItem item, Sketch image);

        public virtual void OnImageClicked(PreviewItem sender, Sketch image)
        {
            Debug.Log("Menu\\Category: Image clicked => " + image.imageUrl);
            Debug.Log("Menu\\Category: Image Premium => " + image.premium);

            if (OnImageClickHandler != null)
            {
                OnImageClickHandler.Invoke(sender, image);
            }
        }

        private MenuElement GenerateElement()
        {
            GameObject obj = GameObject.Instantiate(CController.Instance.stock.menuElement.gameObject, Content);
            obj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform rectTransform = ((RectTransform)obj.transform);
            rectTransform.anchoredPosition3D = new Vector3(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y, 0);

            MenuElement item = obj.GetComponent<MenuElement>();
            elements.Add(item);
            return item;
        }

        public void AddPreview(PreviewItem item)
        {
            MenuElement element;
            // New previews fill the last row until it reports Closed, and then a new row starts;
            // earlier rows are never refilled.
            if (elements.Count == 0 || elements[elements.Count - 1].Closed)
            {
                element = GenerateElement();
            }
            else
            {
                element = elements[elements.Count - 1];
            }
            element.Add((RectTransform)item.transform);
            RectTransform transform = ((RectTransform)item.transform);
            transform.anchoredPosition3D = new Vector3(transform.anchoredPosition.x, transform.anchoredPosition.y, 0);
        }
    }
}
