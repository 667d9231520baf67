using UnityEngine;

namespace ArtColoringBook.Coloring {
	/// <summary>
	/// What the texture processors share: they keep the painted picture of a map, shown by their
	/// parent's image, and fill its zones.
	/// </summary>
	public interface ITextureProcessor {
		bool IsReady();
		void SetParent(TextureProcessor prnt);
		/// <summary>Makes the picture at the map's size, from the saved progress when given.</summary>
		void Prepare(MapBuilder builder, Texture2D progress = null);
		void OnDestroy();
		void Clear();
		int GetWidth();
		int GetHeight();
		Texture2D GetTexture();
		/// <summary>Replays a stroke, its hits in texture pixels; a null fill type separates runs.</summary>
		void Fill(FillType[] fillTypes, Vector2[] hits, int[] indexes);
		void Fill(FillType fillType, int index, Vector2 hit, Vector2 prevHit);
		void Fill(FillType fillType, Vector2 hit, Vector2 prevHit);
		/// <summary>Called every frame to bring pending pixels to the picture.</summary>
		void UpdateImage();
	}
}
