// Stand-in for the VacuumShaders texture plugin (VacuumShaders.TextureExtensions): bilinear resizing of a Texture2D.
using UnityEngine;

namespace VacuumShaders.TextureExtensions
{
    /// <summary>Texture extensions.</summary>
    public static class Texture2DExtensions
    {
        /// <summary>
        /// Resizes the texture in place to width x height, each new pixel sampled bilinearly at its
        /// centre. The flag is kept for the call's shape (mip maps; there are none here).
        /// </summary>
        public static void ResizePro(this Texture2D texture, int width, int height, bool mipmaps)
        {
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixels[x + y * width] = texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
                }
            }
            texture.Resize(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}
