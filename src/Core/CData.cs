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
                    recentPalette = Complete(CController.ReadSaved<CustomPalette>(RecentPaletteKey));
                }
                return recentPalette;
            }
            set
            {
                recentPalette = Complete(value);
                PlayerPrefs.SetString(RecentPaletteKey, JsonUtility.ToJson(recentPalette));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// The palette, or an empty one for null (a missing or unreadable entry), with its samples
        /// never null.
        /// </summary>
        protected static CustomPalette Complete(CustomPalette palette)
        {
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
