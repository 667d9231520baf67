/*
 * Records one undoable action: the fill a zone had before, plus parallel lists of the new fills,
 * hit points and zone indexes. The four-argument form holds one step and starts closed. The
 * one-argument form starts open, so Add can append steps until Close is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ArtColoringBook.Coloring {
	public class HistoryEvent {
		public readonly FillType before;
		public readonly List<FillType> after;
		public readonly List<Vector2> hit;
		public readonly List<int> index;

		private bool _open = false;
		
		public HistoryEvent(FillType newOne, FillType oldOne, Vector2 v, int ind) {
			before = oldOne;

			after = new List<FillType>();
			after.Add(newOne);

			hit = new List<Vector2>();
			hit.Add(v);

			index = new List<int>();
			index.Add(ind);

			_open = false;
		}

		public HistoryEvent(FillType b) {
			before = b;

			after = new List<FillType>();
			hit = new List<Vector2>();
			index = new List<int>();

			_open = true;
		}

		public bool IsOpen() { return _open; }

		/// <summary>
		/// Appends to all three lists at once so that position i lines up across them; ignored once
		/// the event is closed.
		/// </summary>
		public void Add(FillType a, Vector2 v, int ind) {
			if (!_open) return;

			after.Add(a);
			hit.Add(v);
			index.Add(ind);
		}

		public void Close() {
			_open = false;
		}

		public override bool Equals(object obj) {
			var other = (HistoryEvent)obj;
			return (other != null && Equals(other));
		}
		/// <summary>
		/// Compares the indexes and the after fills in order; the before fill and the hit points
		/// are not compared.
		/// </summary>
		public bool Equals(HistoryEvent hEvent) {
			// Check if the color used is the same.
			if (hEvent.index.Count != index.Count) return false;
			for (int i = 0; i < hEvent.index.Count; i++) {
				if (hEvent.index[i] != index[i]) return false;
			}

			if (hEvent.after.Count != after.Count) return false;
			for (int i = 0; i < hEvent.after.Count; i++) {
				if (!hEvent.after[i].IsEqual(after[i])) return false;
			}
			return true;
		}
	}
}
