/*
 * Shows mode1 outside spray mode and mode2 inside it, reading the processor's state on each
 * onSprayModeChange; ToggleMode passes the switch to the processor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring
{
	public class ModeToggler : MonoBehaviour {	
		public Processor processor;

		public Button mode1;
		public Button mode2;

		protected void OnEnable() {
			processor.onSprayModeChange += OnSprayModeChange;
		}

		protected void OnDisable() {
			processor.onSprayModeChange -= OnSprayModeChange;
		}

		protected void OnSprayModeChange(int mode) {
			this.UpdateMode();
		}

		public void ToggleMode() {
			processor.ToggleASprayMode();
		}

		public void UpdateMode() {
			mode1.gameObject.SetActive(!processor.IsSprayMode());
			mode2.gameObject.SetActive(processor.IsSprayMode());
		}
		
	}
}
