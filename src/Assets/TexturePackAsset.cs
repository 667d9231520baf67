using UnityEngine;

namespace ArtColoringBook.Assets {
    /// <summary>
    /// Texture pack; mainTexture and mainColor represent the pack, texture and colors feed the
    /// entries.
    /// </summary>
    public class TexturePackAsset : PackAsset {
        public Texture2D mainTexture;
        public Color mainColor;
        public Texture2D texture;
        public bool blackPattern;
        public Color[] colors;

        /// <summary>
        /// It's a list of textures, if the flag 'blackPattern' is false the counterpart indexer is the Color in the 'colors' array in the same order
        /// </summary>
        public Texture2D[] textureToReplace;
    }
}
