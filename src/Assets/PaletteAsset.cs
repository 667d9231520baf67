/*
 * Component that groups pack assets under one label and an icon sprite.
 */
using UnityEngine;

namespace ArtColoringBook.Assets {
    public class PaletteAsset : MonoBehaviour {
        public string label;
        public Sprite icon;
        public PackAsset[] packs;
    }
}
