/*
 * Holds the UI references and the Packs for one palette-choice button in PalettesBar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
	public class PaletteButton : MonoBehaviour
	{
		public Button button;
		public GameObject choosen;
		public Image icon;
		public Text label;

		public Packs packs;
	}
}
