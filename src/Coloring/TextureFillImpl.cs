using UnityEngine;

namespace ArtColoringBook.Coloring {
	/// <summary>
	/// Pattern fill: the texture tiled over the picture and tinted by color the same way the
	/// palette's SampleTexture draws its preview.
	/// </summary>
	public class TextureFillImpl : FillImpl {
		protected Texture2D texture;
		protected Color color;
		protected bool isBlack;

		public TextureFillImpl(Texture2D txtr, Color clr, bool black) {
			texture = txtr;
			color = clr;
			isBlack = black;
		}

		/// <summary>
		/// Without a position the pattern's first pixel stands for the fill.
		/// </summary>
		public Color Evaluate() {
			return Evaluate(0, 0);
		}

		public Color Evaluate(float ratio) {
			return Evaluate();
		}

		/// <summary>
		/// Tiles by modulo, then tints: white keeps the pattern, a grey tint uses ChangeGrey, then
		/// isBlack uses ChangeBlack, otherwise the hue changes while white pattern pixels stay white.
		/// </summary>
		public Color Evaluate(int x, int y) {
			Color texClr = texture.GetPixel(Mathf.Abs(x % texture.width), Mathf.Abs(y % texture.height));
			if (color == Color.white)
				return texClr;
			if (Mathf.Abs(color.r - color.g) < 0.01f && Mathf.Abs(color.g - color.b) < 0.01f)
				return ColorTools.ChangeGrey(texClr, color);
			if (isBlack)
				return ColorTools.ChangeBlack(texClr, color);
			if (texClr == Color.white)
				return texClr;
			return ColorTools.ChangeHue(texClr, color);
		}

		/// <summary>
		/// Equal when the other is a pattern fill of the same texture, tint and black mode.
		/// </summary>
		public bool IsEqual(FillImpl impl) {
			TextureFillImpl other = impl as TextureFillImpl;
			return other != null && other.texture == texture && other.color == color && other.isBlack == isBlack;
		}

		public Texture2D GetTexture() {
			return texture;
		}

		public void SetIndex(int index, Vector2 hit) { }

		public void SetPressure(float pressure) { }
	}
}
