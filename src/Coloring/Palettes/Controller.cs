using UnityEngine;
using UnityEngine.UI;

using ArtColoringBook.JSON;
using ArtColoringBook.Coloring;
using ArtColoringBook.Core;

namespace ArtColoringBook.Coloring.Palettes{
	/// <summary>
	/// Links the palettes bar, the active palette and sample selection events.
	/// </summary>
	public class Controller : MonoBehaviour {
		public delegate void SampleSelected(Sample sample);
		public SampleSelected onSampleSelected;

		protected PaletteLabelModel[] palettes;
		
		public PaletteStock paletteStock;
		public PalettesBar bar;
		
		public Palette palette;
		
		#region INTERFACE
		/// <summary>
		/// Sets the palette.
		/// </summary>
		/// <param name="packsPrefab">Packs prefab.</param>
		public void SetPalette(Packs packsPrefab) {
			// Unload before Load so the old palette's samples do not stay alongside the new ones.
			this.palette.Unload();
			this.palette.Load(packsPrefab);
		}

		/// <summary>
		/// Start is called on the frame when a script is enabled just before
		/// any of the Update methods is called the first time.
		/// </summary>
		void Start() {
			this.palettes = CController.Instance.stock.palettes;
			Debug.Log("CController: Palettes: " + this.palettes.Length);
			// Needs at least one palette in the stock, otherwise indexing [0] throws.
			this.palette.Load(this.palettes[0].packs);
			this.bar.Load(this.palettes);
		}
		
		public void AddToRecent(Sample sample) {
			this.palette.AddToRecent(sample);
		}
		#endregion 

		#region HANDLERS

		private void OnSampleSelected(Sample sample) {
			if (this.onSampleSelected != null) {
				this.onSampleSelected(sample);
			}
		}
		#endregion 

		#region  EVENTS
		/// <summary>
		/// This function is called when the object becomes enabled and active.
		/// </summary>
		private void OnEnable(){
			// Subscribed in OnEnable and removed in OnDisable so a disabled controller raises no
			// selection events.
			this.bar.OnPaletteSelected += OnPaletteSelected;
			this.palette.onSampleSelected += OnSampleSelected;
		}

		/// <summary>
		/// This function is called when the behaviour becomes disabled or
		/// inactive.
		/// </summary>
		private void OnDisable(){
			this.bar.OnPaletteSelected -= OnPaletteSelected;
			this.palette.onSampleSelected -= OnSampleSelected;
		}

		
		private void OnPaletteSelected(Packs packs){
			this.SetPalette(packs);
		}
		#endregion 
	}
}
