using System;
using System.Collections.Generic;
using ArtColoringBook.Core;
using ArtColoringBook.JSON;
using ArtColoringBook.Utils;

namespace ArtColoringBook.Model
{
    /// <summary>
    /// One category of the library and the sketches loaded for it so far, page by page; a filter
    /// category is requested by its code instead of its id.
    /// </summary>
    [Serializable]
    public class Category
    {
        public int id;
        public string code;
        public bool filter;
        public string title;
        public bool premium;
        public Sketch[] images;
        public string next;
        public string previous;

        /// <summary>
        /// Replaces the sketches with the response's page and takes its links.
        /// </summary>
        public void LoadImages(CategoriesIdResponse response)
        {
            images = SetLocalPaths(response.results);
            next = response.next;
            previous = response.previous;
        }

        /// <summary>
        /// Appends the response's page to the sketches and takes its links.
        /// </summary>
        public void LoadAddImages(CategoriesIdResponse response)
        {
            List<Sketch> list = new List<Sketch>();
            if (images != null)
            {
                list.AddRange(images);
            }
            list.AddRange(SetLocalPaths(response.results));
            images = list.ToArray();
            next = response.next;
            previous = response.previous;
        }

        public Sketch GetSketch(int index)
        {
            return images[index];
        }

        /// <summary>
        /// Points each sketch at the courier's paths for its id, so files cached in an earlier run
        /// are found again.
        /// </summary>
        protected Sketch[] SetLocalPaths(Sketch[] sketches)
        {
            if (sketches == null)
            {
                return new Sketch[0];
            }

            Courier courier = CController.Instance.courier;
            foreach (Sketch sketch in sketches)
            {
                sketch.texturePath = courier.GetImagePath(sketch.id);
                sketch.previewPath = courier.GetPreviewPath(sketch.id);
                sketch.progressPath = courier.GetProgressPath(sketch.id);
                sketch.fillingPath = courier.GetFillPath(sketch.id);
                sketch.mapPath = courier.GetMapPath(sketch.id);
            }
            return sketches;
        }
    }
}
