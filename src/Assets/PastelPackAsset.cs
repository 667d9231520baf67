using UnityEngine;

namespace ArtColoringBook.Assets {
    /// <summary>
    /// Describes color entries. Pastel pack colors.
    /// </summary>
    public class PastelPackAsset : PackAsset {
        /// <summary>
        /// Same shape as the colour pack, kept as its own type so pastel packs can be told apart by
        /// their class.
        /// </summary>
        public Color mainColor;
        public Color[] colors;
    }
}
