/*
 * Recolors a pastel palette swatch with the sample color. The first Prepare runs DrawTexture,
 * which walks the swatch's current image. For each pixel with alpha above zero, it passes the
 * sample color and that pixel's red value to ColorTools.ChangeBlackAndWhite, copies transparent
 * pixels unchanged, and then installs the new texture on main. SetDrawnTexture installs a painted
 * texture instead and blocks further painting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
    // Drawable pastel colorSample on the palette
    public class SamplePastel : SampleColor
    {
        protected bool drawn;

        protected override SampleType GetType()
        {
            return SampleType.PASTEL;
        }

        public override void Prepare()
        {
            if (prepared)
                return;

            prepared = true;

            DrawTexture();
        }

        protected void DrawTexture()
        {
            if (drawn)
                return;

            drawn = true;
            Texture2D original = (Texture2D)main.mainTexture;
            Texture2D newTex = new Texture2D(original.width, original.height);
            for (int j = 0; j < newTex.height; j++)
                for (int i = 0; i < newTex.width; i++)
                {
                    Color other = original.GetPixel(i, j);
                    if (other.a > 0f)
                        newTex.SetPixel(i, j, GetColorFromSource(i,j));
                    else
                        newTex.SetPixel(i, j, other);
                }

            newTex.Apply();
            main.texture = newTex;
        }

        /// <summary>
        /// Only stores the color; once drawn, the swatch is not repainted.
        /// </summary>
        public override void SetColor(Color clr)
        {
            color = clr;
        }
        public void SetDrawnTexture(Texture2D newTex)
        {
            main.texture = newTex;
            drawn = true;
        }

        protected Color GetColorFromSource(int i, int j)
        {
            // DrawTexture replaces main.texture only after its loop, so during painting the colors
            // come from the image that was on main before.
            Texture2D src = (Texture2D)main.texture;
            int idxI = Mathf.Abs(i % src.width);
            int idxJ = Mathf.Abs(j % src.height);
            Color pixel = src.GetPixel(idxI, idxJ);
            return ColorTools.ChangeBlackAndWhite(color, pixel.r);
        }
    }
}
