using System;
using System.Collections.Generic;
using ArtColoringBook.Coloring;
using ArtColoringBook.Core;
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.Model
{
    /// <summary>
    /// The categories with their sketches, saved as the backup; it also keeps, for this run only,
    /// the zone maps and line art already loaded and the picture to share.
    /// </summary>
    [Serializable]
    public class Library : CJSONObject
    {
        public Category[] categories;

        [NonSerialized]
        private Dictionary<int, MapBuilder> maps;

        [NonSerialized]
        private Dictionary<int, Texture2D> textures;

        [NonSerialized]
        private Texture2D shared;

        /// <summary>
        /// The sketches opened so far, kept in the backup so that they are found before their
        /// pages load again.
        /// </summary>
        public Sketch[] opened;

        /// <summary>
        /// The first sketch with the id in any category, else among the opened ones, or null.
        /// </summary>
        public Sketch GetSketch(int id)
        {
            if (categories != null)
            {
                foreach (Category category in categories)
                {
                    Sketch sketch = category == null ? null : Find(category.images, id);
                    if (sketch != null)
                    {
                        return sketch;
                    }
                }
            }
            return Find(opened, id);
        }

        /// <summary>
        /// Keeps the sketch among the opened ones; false when one with its id is there already.
        /// </summary>
        public bool AddOpened(Sketch sketch)
        {
            if (Find(opened, sketch.id) != null)
            {
                return false;
            }
            List<Sketch> list = new List<Sketch>(opened ?? new Sketch[0]);
            list.Add(sketch);
            opened = list.ToArray();
            return true;
        }

        private static Sketch Find(Sketch[] sketches, int id)
        {
            return sketches == null ? null : Array.Find(sketches, s => s != null && s.id == id);
        }

        /// <summary>
        /// The cached zone map of the sketch, or null.
        /// </summary>
        public MapBuilder GetMap(int id)
        {
            MapBuilder map;
            return GetMaps().TryGetValue(id, out map) ? map : null;
        }

        /// <summary>
        /// Caches the map and has the courier write its fills to the sketch's fill file.
        /// </summary>
        public void SaveMap(MapBuilder builder, int id)
        {
            GetMaps()[id] = builder;
            CController.Instance.courier.StartCoroutine(CController.Instance.courier.Saving(builder, id));
        }

        /// <summary>
        /// The cached line art of the sketch, or null.
        /// </summary>
        public Texture2D GetTexture(int id)
        {
            Texture2D texture;
            return GetTextures().TryGetValue(id, out texture) ? texture : null;
        }

        public void SetTexture(Texture2D texture, int id)
        {
            GetTextures()[id] = texture;
        }

        /// <summary>
        /// The finished picture handed from coloring to share; null when the share scene must
        /// rebuild it from the saved files.
        /// </summary>
        public Texture2D GetShared()
        {
            return shared;
        }

        public void SetShared(Texture2D texture)
        {
            shared = texture;
        }

        public void ClearShared()
        {
            shared = null;
        }

        /// <summary>
        /// A library read from JSON has no caches yet, so they are made on first use.
        /// </summary>
        private Dictionary<int, MapBuilder> GetMaps()
        {
            if (maps == null)
            {
                maps = new Dictionary<int, MapBuilder>();
            }
            return maps;
        }

        private Dictionary<int, Texture2D> GetTextures()
        {
            if (textures == null)
            {
                textures = new Dictionary<int, Texture2D>();
            }
            return textures;
        }
    }
}
