// Stand-in for the FFImageLoading.Forms package's Android renderer class. There is no native view
// to register here: the device program shows a CachedImage from its bindable properties.
namespace FFImageLoading.Forms.Platform
{
	public static class CachedImageRenderer
	{
		public static void Init(bool? enableFastRenderer)
		{
		}
	}
}
