/*
 * A Rack that also carries a palette's name, icon and PALETTE_TYPE kind, NONE through CUSTOM.
 */
using UnityEngine;
using ArtColoringBook.Utils;

namespace ArtColoringBook.Coloring.Palettes{
	public class Packs : Rack{
		public enum PALETTE_TYPE{
			NONE = 0,

			SOLID = 1,
			GRADIENT = 2,
			PATTERN = 3,

			CUSTOM = 4
		};
		
		public string name;
		public Sprite icon;
		public Packs.PALETTE_TYPE paletteType;
	}
}
