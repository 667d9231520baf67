namespace ArtColoringBook.Coloring.Palettes {
	/// <summary>
	/// Kind of a palette sample and of the fill it makes.
	/// </summary>
	public enum SampleType {
		NONE,
		FILL,
		GRADIENT_FILL,
		TEXTURE_FILL,
		PASTEL,
		PICKER
	}
}
