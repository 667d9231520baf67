using UnityEngine;

namespace ArtColoringBook.Assets {
	/// <summary>
	/// Describes color entries. Standard color pack colors.
	/// </summary>
	public class ColorPackAsset : PackAsset {
		/// <summary>
		/// Colour used to represent this pack itself, kept apart from the selectable entries in
		/// colors.
		/// </summary>
		public Color mainColor;
		public Color[] colors;
	}
}
