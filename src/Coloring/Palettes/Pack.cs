/*
 * Lays out a shelf of colour sample views in staggered rows of five and six and tracks which
 * sample is selected. Load reparents the given samples into Container and positions them. Add and
 * Remove rebuild the samples array, keeping SamplePicked items at the end, then resize the
 * container. Each sample's OnSelected goes to this pack's OnSelected, which unselects the previous
 * choice. Positions blend toward one of two anchors by the shelf's Ratio, and CorrectPosition
 * re-places the samples for it.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using ArtColoringBook.Utils;

namespace ArtColoringBook.Coloring.Palettes{
	public class Pack : Shelf {
		public Transform container;
		/// <summary>
		/// Set to -50 when the first measured sample is a SamplePastel; it lowers every row of the
		/// layout used for five or more samples.
		/// </summary>
		protected int yShift;

		protected Sample selected;
		private bool _editable;

		public Transform Container{ 
			get{ 
				if (this.container == null) {
					return this.transform;
				}
			return this.container; 
			}
		}
		protected int evenRowCount = 5;
		protected int oddRowCount = 6;
		protected int margin = 5;
		/// <summary>
		/// -1 means not yet measured; width, height and mainHeight are taken from the first
		/// non-null sample processed and then kept.
		/// </summary>
		protected float width = -1;
		protected float height = -1;
		protected float mainHeight = -1;

		private void OnDestroy() {
			if (this.samples == null) {
				return;
			}

			for (int i=0; i<this.samples.Length; i++) {
				if (this.samples[i] != null) {
					((Sample) this.samples[i]).OnSelected -= OnSelected;
				}
			}
		}

		public void Add(Sample sample, bool toFirst=false) {
			List<MonoBehaviour> items = new List<MonoBehaviour>();

			if (toFirst) {
				items.Add(sample);
				items.AddRange(this.samples);
			} else {
				items.AddRange(this.samples);
				items.Add(sample);
			}

			// Moves SamplePicked items to the end; removing at i shifts the next item into i,
			// which is then looked at again, and the moved ones are not looked at twice.
			for (int i=0, n=items.Count; i<n; i++) {
				if (items[i] is SamplePicked) {
					MonoBehaviour picked = items[i];
					items.RemoveAt(i);
					items.Add(picked);
					i--;
					n--;
				}
			}

			this.samples = items.ToArray();
			#region UpdateSize
			this.UpdateSize();
			#endregion
		}

		/// <summary>
		/// Trims from the end of samples, so after an Add, SamplePicked items are removed first.
		/// </summary>
		public void SetLimit (int limit) {
			while (samples.Length > limit) {
				this.Remove((Sample) samples[samples.Length-1]);
			}
		}

		public void Remove(Sample sample) {
			List<MonoBehaviour> items = this.samples.ToList();

			for (int i=0; i<items.Count; i++) {
				Sample view = (Sample) items[i];

				if (view == sample) {
					items.RemoveAt(i);
					Destroy(view.gameObject);
				}
			}

			this.samples = items.ToArray();
			#region UpdateSize
			this.UpdateSize();
			#endregion
		}

		public bool IsCustomizable() {
			for (int i=0; i<this.samples.Length; i++) {
				if (this.samples[i] is SamplePicked) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// SamplePicked items never have their removable state changed.
		/// </summary>
		public void SetEditable(bool editable) {
			if (this._editable == editable) {
				return;
			}

			this._editable = editable;

			for (int i=0; i<this.samples.Length; i++) {
				Sample sample = (Sample) this.samples[i];
				if (sample is SamplePicked) {
					continue;
				}

				sample.SetRemovable(editable);
			}
		}
		
		/// <summary>
		/// Null or the current selection is ignored, so reselecting a sample does not unselect it.
		/// </summary>
		public void OnSelected(Sample sample) {
			if (sample == null || sample == selected) {
				return;
			}

			if (this.selected != null) {
				this.selected.Unselect();
			}

			this.selected = sample;
			this.selected.Select();
		}

		public override void OnActive() {
			Prepare();
		}

		public void Release() {
			if (samples == null) {
				return;
			}

			for (int i=0; i<samples.Length; i++) {
				if (samples[i] == null) {
					continue;
				}
				
				((Sample) this.samples[i]).Unselect();
			}
			// Forgets the selection too, so choosing the same sample again selects it.
			this.selected = null;
		}
		
		protected void Prepare() {
			
		}
		
		public Sample GetSample() {
			if (selected == null) {
				return null;
			}
			
			return this.selected;
		}

		/// <summary>
		/// The given views themselves are reparented into Container, not copied.
		/// </summary>
		public void Load(Sample[] smpls) {
			this.samples = new Sample[smpls.Length];

			for (int i=0; i<smpls.Length; i++) {
				Sample view = this.CreateSample(smpls[i]);
				this.ProcessSample(view, i);
				this.samples[i] = view;
			}
			#region UpdateSize
			this.UpdateSize();
			#endregion
		}

		#region UpdateSize
		/// <summary>
		/// Resizes only an assigned container. With the last sample centred at y -125 and height
		/// 50, bottom is -150 and the container becomes 5 + 150 = 155 tall.
		/// </summary>
		protected void UpdateSize() {
			if (this.container == null) {
				return;
			}

			this.Refresh();

			// The container is as tall as the rows at rest; the last sample is in the lowest row.
			if (this.samples.Length > 0) {
				RectTransform rt = (RectTransform) this.container;
				float bottom = this.GetPosition(this.samples.Length - 1, true).y - this.height / 2;
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, this.margin - bottom);
			}
		}
		#endregion
		
		public void Refresh() {
			for (int i=0; i<this.samples.Length; i++) {
				ProcessSample((Sample) this.samples[i], i);
			}
		}
		
		private Sample CreateSample(Sample sample) {
			GameObject go = sample.gameObject;

			// worldPositionStays false keeps the local layout values rather than the world
			// position.
			go.transform.SetParent(this.Container, false);
			RectTransform rt = (RectTransform) go.transform;
			rt.localScale = new Vector3(1, 1, 1);
			rt.anchoredPosition3D = new Vector3(rt.anchoredPosition3D.x, rt.anchoredPosition3D.y, 0);

			return go.GetComponent<Sample>();
		}

		public override void CorrectPosition () {
			// Places the samples for the shelf's current Ratio.
			for (int i=0; i<this.samples.Length; i++) {
				if (this.samples[i] != null) {
					((RectTransform) this.samples[i].transform).anchoredPosition = this.GetPosition(i);
				}
			}
		}

		private void ProcessSample(Sample sample, int index) {
			if (sample == null) {
				return;
			}
			
			RectTransform rt = (RectTransform) sample.transform;
			if (this.width < 0 || this.height < 0) {
				this.width = rt.rect.width;
				this.height = rt.rect.height;
				this.mainHeight = ((RectTransform) sample.main.transform).rect.height;

				if (sample is SamplePastel) {
					this.yShift = -50;
				}
			}

			rt.localScale = new Vector3(1, 1, 1);

			rt.anchoredPosition = GetPosition(index);
			// Refresh calls this again, so the handler is taken off before it is added.
			sample.OnSelected -= OnSelected;
			sample.OnSelected += OnSelected;
		}

		/// <summary>
		/// Under five samples, they form one centred row at -0.75 height: three samples 100 wide
		/// with margin 5 sit at x -105, 0 and 105. Otherwise, each group of eleven is a row of
		/// five, then a row of six. Index 7 lies in group 0's second row at shift 2, so x = -52.5
		/// with the same sizes.
		/// </summary>
		private Vector2 GetPosition(int index, bool theory=false) {
			if (this.samples.Length < this.evenRowCount) {
				int shift = index % this.samples.Length;
				float x = (shift - (this.samples.Length / 2.0f - 0.5f)) * (this.width + this.margin);
				float y = -this.height * 0.75f;

				return this.CorrectPosition(new Vector2(x, y));
			} else {
				int length = this.evenRowCount + this.oddRowCount;
				int g = (int) Mathf.Floor((float) index/length);
				int remains = index - g * length;
				
				int group = remains <= (this.evenRowCount - 1) ? 0 : 1;
				int shift = group == 0 ? remains % this.evenRowCount : (remains - this.evenRowCount) % this.oddRowCount;
				
				float x = group == 0 ? (shift - (this.evenRowCount / 2.0f - 0.5f)) * (this.width + this.margin) : (shift - (this.oddRowCount / 2.0f - 0.5f)) * (this.width + this.margin);
				// Each group sits two heights plus a margin below the one before, and the six-row
				// sits one height plus margin below the five-row before the lift below.
				float y = yShift + (-group * (this.height + this.margin) - g * (this.height * 2 + this.margin) - this.height / 2 - this.margin * 2);
				
				if (group != 0) {
					// Lifts the six-row by half a height to interlock with the row above, or by
					// less if the main part is shorter.
					float scrollHeight = this.mainHeight - this.height;
					
					if (scrollHeight > this.height / 2) {
						y += this.height / 2;
					} else {
						y += scrollHeight;
					}
				}
				
				return this.CorrectPosition(new Vector2(x, y), theory);
			}
		}

		/// <summary>
		/// x is the leftmost slot of a five-sample row and GetLeftAnchorPosition's x the rightmost;
		/// both sit one height down.
		/// </summary>
		private Vector2 GetRightAnchorPosition() {
			float x = (-this.evenRowCount / 2.0f + 0.5f) * (this.width + this.margin);
			float y = -this.height;
			
			return new Vector2(x, y);
		}

		private Vector2 GetLeftAnchorPosition() {
			float x = (this.evenRowCount / 2.0f - 0.5f) * (this.width + this.margin);
			float y = -this.height;

			return new Vector2(x, y);
		}

		/// <summary>
		/// Blends linearly: ratio 0 keeps the position, positive ratios move toward rightA and
		/// negative ones toward leftA, reaching the anchor at ±1. With ratio 0.5, (100, -40) and
		/// rightA (-210, -50) give (-55, -45). theory forces ratio 0 so UpdateSize measures the
		/// rest layout.
		/// </summary>
		private Vector2 CorrectPosition(Vector2 position, bool theory=false) {
			float ratio = this.Ratio;

			#region HINT
			if (theory) {
				ratio = 0;
			}

			Vector2 rightA = GetRightAnchorPosition();
			Vector2 leftA =  GetLeftAnchorPosition();
			#endregion

			if (ratio < 0) {
				return new Vector2((1 + ratio) * position.x + (- ratio) * leftA.x, (1 + ratio) * position.y + (- ratio) * leftA.y);
			}

			#region ORIGIN
			return new Vector2((1 - ratio) * position.x + ratio * rightA.x, (1 - ratio) * position.y + ratio * rightA.y);
			#endregion
		}
	}
}
