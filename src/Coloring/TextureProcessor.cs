using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring {
	/// <summary>
	/// The painted picture on the page: shows it in image and hands every call to the texture
	/// processor chosen in the scene (the direct, CPU one by default).
	/// </summary>
	public class TextureProcessor : MonoBehaviour {
		public RawImage image;
		/// <summary>
		/// Scene choice of implementation: false for DirectTextureProcessor, true for
		/// RenderTextureProcessor.
		/// </summary>
		public bool useRenderTexture = false;

		protected ITextureProcessor processor;

		/// <summary>
		/// Created on first use, so the choice made in the scene is read before any call.
		/// </summary>
		protected ITextureProcessor Impl {
			get {
				if (processor == null) {
					if (useRenderTexture) processor = new RenderTextureProcessor();
					else processor = new DirectTextureProcessor();
					processor.SetParent(this);
				}
				return processor;
			}
		}

		public void Prepare(MapBuilder builder, Texture2D progress = null) {
			Impl.Prepare(builder, progress);
		}

		public void OnDestroy() {
			if (processor != null) processor.OnDestroy();
		}

		public void Clear() {
			Impl.Clear();
		}

		public int GetWidth() {
			return Impl.GetWidth();
		}

		public int GetHeight() {
			return Impl.GetHeight();
		}

		public Texture2D GetTexture() {
			return Impl.GetTexture();
		}

		public void Fill(FillType[] fillTypes, Vector2[] hits, int[] indexes) {
			Impl.Fill(fillTypes, hits, indexes);
		}

		public void Fill(FillType fillType, Vector2 hit, Vector2 prevHit) {
			Impl.Fill(fillType, hit, prevHit);
		}

		/// <summary>
		/// Ends a stroke: the direct processor draws the pastel points it still holds; the render
		/// processor has nothing to release.
		/// </summary>
		public void Release() {
			DirectTextureProcessor direct = Impl as DirectTextureProcessor;
			if (direct != null) direct.Release();
		}

		private void Update() {
			if (processor != null && processor.IsReady()) processor.UpdateImage();
		}
	}
}
