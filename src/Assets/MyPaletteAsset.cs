/*
 * Pack asset that adds only a single main color to the label.
 */
using UnityEngine;

namespace ArtColoringBook.Assets {
    public class MyPaletteAsset : PackAsset {
        public Color mainColor;
    }
}
