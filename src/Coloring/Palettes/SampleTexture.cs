/*
 * Fills a palette swatch with a texture tinted by a color. The first Prepare runs DrawTexture,
 * which tiles the fill texture across each pixel of the swatch image with alpha above zero. It
 * recolors every sampled pixel according to the tint, keeps transparent pixels, and installs the
 * result on main. SetTexture must supply the texture before that, and SetDrawnTexture can install
 * a painted result instead, which blocks repainting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
    // Drawable texture colorSample on the palette
    public class SampleTexture : Sample
    {
        public Texture2D texture;
        public string texturePath;
        public Color color;
        public bool isBlack;

        protected bool drawn = false;

        public Texture2D GetTexture()
        {
            return texture;
        }

        public Color GetColor()
        {
            return color;
        }

        protected override SampleType GetType()
        {
            return SampleType.TEXTURE_FILL;
        }

        public override void Prepare()
        {
            if (prepared)
                return;

            prepared = true;

            DrawTexture();
        }

        public void SetTexture(Texture2D txtr, Color clr, bool black = false )
        {
            texture = txtr;
            color = clr;
            isBlack = black;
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
        public void SetDrawnTexture(Texture2D newTex)
        {
            main.texture = newTex;
            drawn = true;
        }
        /// <summary>
        /// The tint picks the recoloring, checked in order. A white tint keeps the texture pixel. A
        /// grey tint, whose channels differ by under 0.01, goes through ChangeGrey, so (0.5, 0.5,
        /// 0.505) counts as grey. With isBlack set, ChangeBlack is used. Otherwise white texture
        /// pixels stay white and the rest go through ChangeHue.
        /// </summary>
        protected Color GetColorFromSource(int i, int j)
        {
            // Tiles the texture: for a 64-pixel-wide texture, swatch column 130 reads column 2.
            int idxI = Mathf.Abs(i % texture.width);
            int idxJ = Mathf.Abs(j % texture.height);
            if (color == Color.white)
                return texture.GetPixel(idxI, idxJ);
            if (Mathf.Abs(color.r - color.g) < 0.01f && Mathf.Abs(color.g - color.b) < 0.01f)
                return ColorTools.ChangeGrey(texture.GetPixel(idxI, idxJ), color);
            if (isBlack)
                return ColorTools.ChangeBlack(texture.GetPixel(idxI, idxJ), color);
            Color texClr = texture.GetPixel(idxI, idxJ);
            if (texClr == Color.white)
                return texClr;
            return ColorTools.ChangeHue(texClr, color);
        }
    }
}
