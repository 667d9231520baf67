/*
 * Recolors a palette swatch with a gradient. The first Prepare runs DrawGradient, which copies the
 * swatch's current image into a new texture and installs the result on main. Each pixel with alpha
 * above zero gets a gradient color picked by its distance from a point at 40% of the width and 60%
 * of the height. SetDrawnTexture installs an already painted texture and sets the same drawn flag,
 * so DrawGradient then does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
    // Drawable gradient colorSample on the palette
    public class SampleGradient : Sample
    {
        public Gradient gradient;

        protected bool drawn = false;

        public Gradient GetGradient()
        {
            return gradient;
        }

        protected override SampleType GetType()
        {
            return SampleType.GRADIENT_FILL;
        }

        public override void Prepare()
        {
            if (prepared)
                return;

            prepared = true;

            DrawGradient();
        }

        public void SetGradient(Gradient grd)
        {
            gradient = grd;
        }

        public void SetDrawnTexture(Texture2D newTex)
        {
            main.texture = newTex;
            drawn = true;
        }

        protected void DrawGradient()
        {
            if (drawn)
                return;

            // Set before painting, so the swatch is painted at most once, whether by this method
            // or after SetDrawnTexture.
            drawn = true;
            Texture2D original = (Texture2D)main.mainTexture;
            Texture2D newTex = new Texture2D(original.width, original.height);
            Vector2 center = new Vector2(original.width * 0.4f, original.height * 0.6f);
            for (int j = 0; j < newTex.height; j++)
                 for (int i = 0; i < newTex.width; i++)
                {
                    float distance = Vector2.Distance(center, new Vector2(i, j));
                    // With width 100, the pixel on the center point gets 0.5, one 50 pixels away
                    // gets 0, and farther ones go below 0.
                    float pos = (0.5f - distance / original.width) * 1.0f;
                    Color other = original.GetPixel(i, j);
                    if (other.a > 0f)
                        newTex.SetPixel(i, j, gradient.Evaluate( pos));
                    else
                        newTex.SetPixel(i, j, other);
                }

            newTex.Apply();
            main.texture = newTex;
        }
    }
}
