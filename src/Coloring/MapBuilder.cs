/*
 * Holds a page's zone map and which zones are filled. Load run-length decodes the map into one
 * zone id per pixel, stored row by row with width as the stride, and records each zone's pixel
 * total and the highest id. Pixel queries then index x + y * width and treat points off the map as
 * zone 0, the border. Fill state is a zone-to-FillType dictionary that can be swapped out whole
 * through GetFilling and SetFilling.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ArtColoringBook.JSON;

namespace ArtColoringBook.Coloring
{
	public class MapBuilder
	{
		public Map map;

		/// <summary>
		/// marks has one flag per map pixel, true where that pixel lies in the zone; count is how
		/// many are true.
		/// </summary>
		public class ZoneInfo {
			public readonly int count;
			public readonly bool[] marks;

			public ZoneInfo (int c, bool[] m) {
				count = c;
				marks = m;
			}
		}

		protected int max;
		protected Dictionary<int, FillType> filling;
		protected Dictionary<int, int> counts;

		public MapBuilder() {
			filling = new Dictionary<int, FillType> ();
		}

		#region MEMENTO PATTERN

		/// <summary>
		/// Hands out the live dictionary, so edits made through it change this builder's fills.
		/// </summary>
		public Dictionary<int, FillType> GetFilling() {
			return this.filling;
		}

		public void SetFilling(Dictionary<int, FillType> fill) {
			this.filling = fill;
		}
		#endregion

		public void Clear() {
			this.filling = new Dictionary<int, FillType> ();
		}

		public void Load(Map map) {
			this.PrepareMap(map);
			this.map = map;
		}

		/// <summary>
		/// Pairs are (zone, count): [3, 2, 0, 1] decodes to [3, 3, 0], with counts {3: 2, 0: 1} and
		/// max 3. Repeats of a zone add up, and an odd trailing value is ignored. map.map is
		/// replaced, so it must hold the encoded pairs.
		/// </summary>
		public void PrepareMap(Map map) {
			this.counts = new Dictionary<int, int> ();
			this.max = 0;

			int[] mapRaw = map.map;
			List<int> decoded = new List<int> ();

			for (int i=0; i<mapRaw.Length/2; i++) {
				int zone = mapRaw[2*i];
				int count = mapRaw[2*i+1];

				if (zone > this.max) {
					this.max = zone;
				}

				if (!this.counts.ContainsKey(zone)) {
					this.counts.Add(zone, 0);
				}

				this.counts[zone] += count;

				for (int j=0; j<count; j++) {
					decoded.Add(zone);
				}
			}

			map.map = decoded.ToArray();
		}

		public int GetMax() {
			return this.max;
		}

		public bool IsBorder(int x, int y) {
			// A point off the map is a border; the index check below covers only indices past the
			// array end.
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return true;
			}

			int index = x + y * map.width;
			if (index >= map.map.Length) {
				return true;
			}

			return map.map[index] == GetBorderZone();
		}

		public void Fill(int x, int y, FillType ft) {
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return;
			}

			this.Fill (map.map [x + y * map.width], ft);
		}

		/// <summary>
		/// Adds or overwrites; any zone id is accepted, the border included.
		/// </summary>
		public void Fill(int zone, FillType ft) {
			if (!this.filling.ContainsKey (zone)) {
				this.filling.Add (zone, ft);
			} else {
				this.filling [zone] = ft;
			}
		}

		public void Clear(int x, int y) {
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return;
			}

			int zone = map.map [x + y * map.width];

			this.Clear (zone);
		}

		public void Clear(int zone) {
			if (this.filling.ContainsKey (zone)) {
				this.filling.Remove (zone);
			}
		}

		public FillType GetFillType(int x, int y) {
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return null;
			}

			int zone = map.map [x + y * map.width];
			return this.filling.ContainsKey (zone) ? this.filling[zone] : null;
		}

		public int GetBorderZone() {
			return 0;
		}
		
		/// <summary>
		/// Off the map, this gives an empty ZoneInfo rather than the border zone's marks.
		/// </summary>
		public ZoneInfo GetZone(int x, int y) {
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return new ZoneInfo(0, new bool[0]);
			}
			
			return GetZone(GetZoneMark (x, y));
		}

		public int GetZoneMark(int x, int y) {
			if (x < 0 || x > map.width - 1 || y < 0 || y > map.height - 1) {
				return GetBorderZone ();
			}
			
			return map.map [x + y * map.width];
		}

		public int GetZoneCount (int index) {
			return this.counts.ContainsKey (index) ? this.counts [index] : 0;
		}

		/// <summary>
		/// Scans every pixel and allocates a new marks array on each call.
		/// </summary>
		public ZoneInfo GetZone(int z) {
			bool[] marks = new bool[map.map.Length];
			int count = 0;

			for (int i=0; i<marks.Length; i++) {
				if (map.map[i] == z) {
					count += 1;
					marks[i] = true;
				} else {
					marks[i] = false;
				}
			}

			return new ZoneInfo(count, marks);
		}
	}
}
