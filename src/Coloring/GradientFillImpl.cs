/*
 * Fill that samples a Unity gradient: a ratio picks the color, and the no-argument and per-pixel
 * forms both use the midpoint, 0.5.
 */
using UnityEngine;

namespace ArtColoringBook.Coloring {
	/// <summary>
	/// Gradient fill implementation
	/// </summary>
	public class GradientFillImpl : FillImpl { 
		protected Gradient gradient;
		
		public GradientFillImpl(Gradient grd) {
			gradient = grd;
		}

		public Color Evaluate() {
			return Evaluate(0.5f);
		}
		public bool IsEqual(FillImpl impl) {
			var other = (GradientFillImpl)impl;
			return other != null && other.gradient == this.gradient;
		}

		public Color Evaluate(int x, int y) {
			return Evaluate();
		}

		/// <summary>
		/// The ratio runs from 0 to 1. DirectTextureProcessor passes a pixel's rank in its zone
		/// over the zone's pixel count, e.g. the 30th of 120 pixels gives 0.25.
		/// </summary>
		public Color Evaluate(float ratio) {
			return gradient.Evaluate(ratio);
		}

		public Gradient GetGradient() {
			return gradient;
		}

		public void SetIndex(int index, Vector2 hit) { }

		public void SetPressure(float pressure) { }
	}
}
