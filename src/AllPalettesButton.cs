/*
 * Fires the Animator's Roll trigger every interval seconds while the palettes bar is closed,
 * rescheduling itself with Invoke. Once the bar reports opening, the chain is cancelled and
 * animation switched off, and nothing here restarts it.
 */
using UnityEngine;

using ArtColoringBook.Coloring.Palettes;

public class AllPalettesButton : MonoBehaviour {
	protected Animator animator;
	public bool enabledAnimation = true;
	
	public float interval;
	public PalettesBar palettesBar;
	
	private void Start() {
		this.animator = GetComponent<Animator>();
		Invoke("IntervalRoll", this.interval);
	}
	
	protected void OnEnable() {
		palettesBar.OnPaletteOpened += HandleOpen;
	}
	
	protected void OnDisable() {
		palettesBar.OnPaletteOpened -= HandleOpen;
	}
	
	protected void HandleOpen(bool opened) {
		if (opened) {
			CancelInvoke("IntervalRoll");
			this.enabledAnimation = false;
		}
	}
	
	protected void IntervalRoll() {
		if (animator == null || !enabledAnimation) {
			return;
		}
		
		if (!palettesBar.Opened) {
			animator.SetTrigger("Roll");
		}
		
		Invoke("IntervalRoll", this.interval);
	}
}
