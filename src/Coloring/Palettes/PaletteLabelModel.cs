/*
 * Serializable name, icon and Packs; PalettesBar.Load builds one button from each.
 */
using UnityEngine;

namespace ArtColoringBook.Coloring.Palettes
{
	[System.Serializable]
	public class PaletteLabelModel
	{
		public string name;
		public Sprite icon;
		public Packs packs;
	}
}
