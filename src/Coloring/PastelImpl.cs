/*
 * Models a pastel brush as a 140 by 140 texture of the brush color, built once in the constructor.
 * Its alpha is 1 at the center and falls linearly to 0 at a radius of 70. Evaluate(x, y) samples
 * that texture with nonnegative coordinates wrapped by its size. Evaluate(x, y, current) mixes the
 * sampled color into an existing color by at most a quarter. IsEqual compares only the brush
 * colors.
 */
using ArtColoringBook.Coloring.Palettes;
using UnityEngine;

namespace ArtColoringBook.Coloring
{
	public class PastelImpl : FillImpl 
	{
		protected Texture2D texture2D;
		protected Color[] colors;
		protected Color color;
		protected float press;
		protected int width = 140;
		protected int height = 140;

		int _index = -1;
		public int Index
		{
			get{  return _index; }
		}

		Vector2 _hit;
		public Vector2 Hit
		{
			get{  return _hit; }
		}

		public void SetIndex(int index, Vector2 hit)
		{
			_index = index;
			_hit = hit;
		}
			
		public PastelImpl(Color clr) : base()
		{
			color = clr;
			SetupColors();
		}

		protected void SetupColors()
		{
			colors = new Color[width * height];
			for (int i = 0; i < width; i++)
				for (int j = 0; j < height; j++)
				{
					int index = j * width + i;
					colors[index] = EvaluateFromCenter(i, j);
				}
			texture2D = new Texture2D(width, height);
			texture2D.SetPixels(colors);
			texture2D.Apply();
		}

		public Color Evaluate()
		{
			return Evaluate(0, 0);
		}

		public Color Evaluate(float ratoo)
		{
			return Evaluate(0, 0);
		}

		public bool IsEqual(FillImpl impl)
		{
			if (!(impl is PastelImpl))
				return false;
			return ((PastelImpl)impl).color == color;
		}

		protected virtual Color EvaluateFromCenter(int x, int y)
		{
			float dist;

			// Half sizes use integer division, giving 70 here. Pixel (105, 70) lies 35 away, so rt
			// is 0.5 and alpha is 0.5; corners lie beyond 70 and clamp to alpha 0.
			dist = Mathf.Sqrt(Mathf.Pow(width / 2 - x, 2) + Mathf.Pow(height / 2 - y, 2));
			float rt = dist / (width / 2f);
			if (rt > 1.0f)
				rt = 1.0f;
			return new Color(color.r, color.g, color.b, 1.0f - rt);
		}



		public Color Evaluate( int x, int y)
		{
			Vector2 cor = EvaluateCoordinates(x, y);
			return colors[((int)cor.y) * width + (int)cor.x];
		}

		public Color Evaluate( int x, int y, Color current)
		{
			Color clr = Evaluate(x, y);
			// At the brush center, alpha 1 gives weight 0.25, so red over white yields (1, 0.75,
			// 0.75). Where alpha is 0, current comes back unchanged except for alpha 1.
			float rt = clr.a * 0.25f;
			float dr = 1.0f - rt;
			return new Color(current.r * dr + clr.r * rt, current.g * dr + clr.g * rt, current.b * dr + clr.b * rt, 1.0f);
		}

		public Texture2D GetTexture()
		{
			return texture2D;
		}

		protected Vector2 EvaluateCoordinates(int x, int y)
		{
			int i = x % width;
			int j = y % height;
			bool flipX = false;
			bool flipY = false;
			int cx = flipX ? width - 1 - i : i;
			int cy = flipY ? height - 1 - j : j;
			return new Vector2(cx,cy);
		}

		public Color GetColor()
		{
			return color;
		}

		public int GetWidth()
		{
			return width;
		}

		public int GetHeight()
		{
			return height;
		}

		public void SetPressure(float pressure)
		{
			press = pressure;
		}
	}
}
