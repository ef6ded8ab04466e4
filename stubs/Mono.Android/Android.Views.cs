// Stand-in for Mono.Android's Android.Views (window manager, display) and Android.Graphics.Rect:
// the stand-in phone's screen is 1080 x 2400 pixels, held in portrait.
namespace Android.Views
{
	/// <summary>
	/// SurfaceOrientation mirrors only the four rotation values; the rest of Android.Views is
	/// absent.
	/// </summary>
	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		WindowMetrics CurrentWindowMetrics { get; }
		Display DefaultDisplay { get; }
	}

	public class WindowMetrics : Java.Lang.Object
	{
		internal WindowMetrics(Android.Graphics.Rect bounds)
		{
			Bounds = bounds;
		}

		public Android.Graphics.Rect Bounds { get; }
	}

	public class Display : Java.Lang.Object
	{
		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
	}

	internal sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		internal static readonly WindowManager Instance = new WindowManager();

		public WindowMetrics CurrentWindowMetrics => new WindowMetrics(new Android.Graphics.Rect(0, 0, 1080, 2400));

		public Display DefaultDisplay { get; } = new Display();
	}
}

namespace Android.Graphics
{
	public sealed class Rect : Java.Lang.Object
	{
		/// <summary>
		/// These edges are private here, whereas Android's Rect exposes left, top, right and bottom
		/// publicly and lets them be set.
		/// </summary>
		readonly int Left, Top, Right, Bottom;

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width() => Right - Left;

		public int Height() => Bottom - Top;
	}
}
