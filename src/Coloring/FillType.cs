/*
 * Wraps one fill implementation, built from a palette sample, a gradient or a color, and records
 * its sample type. Evaluation, index and pressure calls are passed on to that implementation. With
 * no argument it makes a white fill with zero alpha, which is shared as Default.
 */
using UnityEngine;
using ArtColoringBook.Coloring.Palettes;

namespace ArtColoringBook.Coloring {
	public class FillType : FillImpl {
		protected FillImpl impl;

		public FillType() {
			// White with alpha 0. DirectTextureProcessor treats a fill equal to Default as
			// clearing the zone.
			CreateFillImpl(new Color(1f, 1f, 1f, 0f));
		}
		public FillType(string text) : this() {
			Debug.Log("Not yet implemented...");
			Type = SampleType.NONE;
		}
		public FillType(Sample sample) {
			// For any other sample type, impl stays null.
			switch (sample.MyType) {
				case SampleType.FILL:
					CreateFillImpl(((SampleColor)sample).GetColor());
					break;
				case SampleType.GRADIENT_FILL:
					CreateGradientFillImpl(((SampleGradient)sample).GetGradient());
					break;
				case SampleType.TEXTURE_FILL:
					SampleTexture textureSample = (SampleTexture)sample;
					CreateTextureFillImpl(textureSample.GetTexture(), textureSample.GetColor(), textureSample.isBlack);
					break;
				case SampleType.PASTEL:
					CreatePastelImpl(((SamplePastel)sample).GetColor());
					break;
			}
		}
		public FillType(Gradient gradient) {
			CreateGradientFillImpl(gradient);
		}
		public FillType(Color color) {
			CreateFillImpl(color);
		}

		private static FillType _default = null;
		/// <summary>
		/// Created on first read and then shared, so every caller compares against one instance.
		/// </summary>
		public static FillType Default {
			get {
				if (_default == null) _default = new FillType();
				return _default;
			}
		}

		public SampleType Type { get; protected set; }
		
		public FillImpl GetImpl() {
			return impl;
		}

		protected void CreateFillImpl(Color color) {
			Type = SampleType.FILL;
			impl = new ColorFillImpl(color);
		}
		protected void CreateGradientFillImpl(Gradient gradient) {
			Type = SampleType.GRADIENT_FILL;
			impl = new GradientFillImpl(gradient);
		}
		protected void CreateTextureFillImpl(Texture2D texture, Color color, bool isBlack) {
			Type = SampleType.TEXTURE_FILL;
			impl = new TextureFillImpl(texture, color, isBlack);
		}
		protected void CreatePastelImpl(Color color) {
			Type = SampleType.PASTEL;
			impl = new PastelImpl(color);
		}

		public string GetTextDescription() {
			return string.Empty;
		}

		public Color Evaluate() {
			return impl.Evaluate();
		}

		public Color Evaluate(float ratio) {
			return impl.Evaluate(ratio);
		}

		public Color Evaluate(int x, int y) {
			return impl.Evaluate(x, y);
		}
		
		/// <summary>
		/// True when both wrap the same implementation class and those implementations agree, e.g.
		/// two color fills with the same color.
		/// </summary>
		public bool IsEqual(FillType obj) {
			return (obj.impl.GetType() == impl.GetType() && obj.impl.IsEqual(impl));
		}
		/// <summary>
		/// Takes a FillImpl argument, casts it to FillType and compares the wrapped
		/// implementations.
		/// </summary>
		public bool IsEqual(FillImpl impl) {
			var other = (FillType)impl;
			return other != null && other.impl.IsEqual(this.impl);
		}

		public void SetIndex(int index, Vector2 hit) { 
			if (impl != null) impl.SetIndex(index, hit);
		}

		public void SetPressure(float pressure) {
			if (impl != null) impl.SetPressure(pressure);
		}
	}
}
