// Stand-in for the FFImageLoading.Transformations package: CircleTransformation, which crops a
// picture to a circle with an optional border (BorderSize wide, BorderHexColor).
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
	public class CircleTransformation : ITransformation
	{
		public double BorderSize { get; set; }

		public string BorderHexColor { get; set; }

		public string Key => string.Format(CultureInfo.InvariantCulture, "CircleTransformation,borderSize={0},borderHexColor={1}", BorderSize, BorderHexColor);
	}
}
