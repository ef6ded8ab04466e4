// Stand-in for the FFImageLoading.Transformations package: CircleTransformation, the circle crop
// with an optional border (BorderSize wide, BorderHexColor) that the XAML puts on a CachedImage.
// No pixels are drawn here, so it only holds its settings.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
	public class CircleTransformation : ITransformation
	{
		public double BorderSize { get; set; }

		public string BorderHexColor { get; set; }
	}
}
