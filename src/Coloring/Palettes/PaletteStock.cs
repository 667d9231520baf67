/*
 * Caches one Packs instance per rackName under this object; GetInstance returns the cached one, or
 * clones the given prefab the first time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ArtColoringBook.Coloring.Palettes
{
	public class PaletteStock : MonoBehaviour
	{
		public List<Packs> packs = new List<Packs>();

		public Packs GetInstance(Packs pack)
		{
			Packs result = GetPacks(pack);
			if (result == null)
			{
				result = Instantiate(pack, transform).GetComponent<Packs>();
				Add(result);
			}

			return result;
		}

		protected Packs GetPacks(Packs pack)
		{
			foreach (Packs pck in packs)
			{
				// Matching is by rackName only, so two prefabs with the same name share one
				// instance.
				if (pck.rackName == pack.rackName)
				{
					return pck;
				}
			}
			return null;
		}

		protected void Add(Packs pack)
		{
			packs.Add(pack);
		}
	}
}
