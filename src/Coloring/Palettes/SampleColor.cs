/*
 * Solid-color swatch that stores its color and shows it on the main image. Prepare applies the
 * serialized color once, and SetColor keeps the field and the image in step.
 */
using UnityEngine;

namespace ArtColoringBook.Coloring.Palettes
{
	public class SampleColor : Sample
	{
		public Color color;

		protected override SampleType GetType()
		{
			return SampleType.FILL;
		}

		public override void Prepare()
		{
			// The prepared flag makes repeat calls do nothing.
			if (prepared) return;

			prepared = true;

			SetColor(color);
		}

        public Color GetColor()
        {
			return color;
        }

        public virtual void SetColor(Color clr)
        {
            color = clr;
            main.color = color;
        }
	}
}
