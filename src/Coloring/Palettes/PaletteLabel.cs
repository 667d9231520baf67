/*
 * Paints the background of a pack's label in one of three ways: a flat tint, a horizontal
 * gradient, or a tiled and recolored texture. The two generated textures are sized to the
 * background rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
	public class PaletteLabel : Utils.Label
	{
		public RawImage background;

		public void Fill(Color color)
		{
            background.color = color;
		}

		/// <summary>
		/// Samples the gradient at w/width, so a 100-pixel-wide label runs from t=0 to t=0.99.
		/// Every pixel in a column gets the same color.
		/// </summary>
		public void Fill(Gradient gradient)
		{
			RectTransform rtrans = (RectTransform)background.transform;
			Texture2D texture2D = new Texture2D((int)rtrans.rect.width, (int)rtrans.rect.height, TextureFormat.ARGB32, true);

			for (int w = 0; w < texture2D.width; ++w)
			{
				float evaluate = (float)w / texture2D.width;
				for (int h = 0; h < texture2D.height; ++h)
				{
					texture2D.SetPixel(w, h, gradient.Evaluate(evaluate));
				}
			}
			texture2D.Apply();

			background.texture = texture2D;
		}

        /// <summary>
        /// Tiles the source texture using modulo indexing. When clr is exactly white the pixels are
        /// copied unchanged; otherwise isBlack chooses ColorTools.ChangeBlack instead of ChangeHue.
        /// </summary>
        public void Fill(Texture2D texture, Color clr, bool isBlack)
        {
            RectTransform rtrans = (RectTransform)background.transform;
            Texture2D texture2D = new Texture2D((int)rtrans.rect.width, (int)rtrans.rect.height, TextureFormat.ARGB32, true);

            for (var w = 0; w < texture2D.width; ++w)
            {
                for (var h = 0; h < texture2D.height; ++h)
                {
                    var evaluateW = w % texture.width;
                    var evaluateH = h % texture.height;

                    if (clr == Color.white)
                    {
                        texture2D.SetPixel(w, h, texture.GetPixel(evaluateW, evaluateH));
                    }
                    else
                    {
                        texture2D.SetPixel(w, h, isBlack ? ColorTools.ChangeBlack(texture.GetPixel(evaluateW, evaluateH), clr) :
                                                           ColorTools.ChangeHue(texture.GetPixel(evaluateW, evaluateH), clr));
                    }
                }
            }
            texture2D.Apply();

            background.texture = texture2D;
        }

		public void SetDrawnTexture(Texture2D texture2D)
		{
			background.texture = texture2D;
		}
	}
}
