using UnityEngine;

namespace ArtColoringBook.Coloring {
	/// <summary>
	/// What every fill shares: the colour it gives for a zone pixel (plain, by ratio along the
	/// zone, or by pixel position), equality with another fill, and the stroke hooks.
	/// </summary>
	public interface FillImpl {
		Color Evaluate();
		Color Evaluate(float ratio);
		Color Evaluate(int x, int y);
		bool IsEqual(FillImpl impl);
		/// <summary>Zone mark and touch point of the stroke that starts.</summary>
		void SetIndex(int index, Vector2 hit);
		void SetPressure(float pressure);
	}
}
