/*
 * A palette sample that adds nothing but reporting its type as PICKER.
 */
namespace ArtColoringBook.Coloring.Palettes
{

	public class SamplePicked : Sample
	{
		protected override SampleType GetType ()
		{
			return SampleType.PICKER;
		}
	}
}
