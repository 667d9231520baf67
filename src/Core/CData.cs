using System;
using ArtColoringBook.JSON;
using UnityEngine;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// Player data kept in PlayerPrefs as JSON: the recently used samples.
    /// </summary>
    public class CData
    {
        protected const string RecentPaletteKey = "RecentPalette";

        protected CustomPalette recentPalette;

        /// <summary>
        /// Never null and its samples never null; read from PlayerPrefs on first use, and written
        /// back on every set.
        /// </summary>
        public CustomPalette RecentPalette
        {
            get
            {
                if (recentPalette == null)
                {
                    recentPalette = Load();
                }
                return recentPalette;
            }
            set
            {
                recentPalette = value;
                if (recentPalette == null)
                {
                    recentPalette = new CustomPalette();
                }
                if (recentPalette.samples == null)
                {
                    recentPalette.samples = new CustomSample[0];
                }
                PlayerPrefs.SetString(RecentPaletteKey, JsonUtility.ToJson(recentPalette));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// A missing or unreadable entry gives an empty palette.
        /// </summary>
        protected CustomPalette Load()
        {
            CustomPalette palette = null;
            if (PlayerPrefs.HasKey(RecentPaletteKey))
            {
                try
                {
                    palette = JsonUtility.FromJson<CustomPalette>(PlayerPrefs.GetString(RecentPaletteKey));
                }
                catch (ArgumentException e)
                {
                    Debug.Log("CData: unreadable recent palette: " + e.Message);
                }
            }
            if (palette == null)
            {
                palette = new CustomPalette();
            }
            if (palette.samples == null)
            {
                palette.samples = new CustomSample[0];
            }
            return palette;
        }
    }
}
