// Stand-in for Mono.Android's Android.OS: Bundle (the saved state an activity is created with) and Build.
// (Android.OS.Environment is left out on purpose: it would clash with System.Environment in the head.)
namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
	}

	public enum BuildVersionCodes
	{
		O = 26,
		Tiramisu = 33
	}

	/// <summary>The stand-in phone: an Android 13 handset.</summary>
	public static class Build
	{
		public static string Product => "zennorel_phone";
		public static string Manufacturer => "ZennoRel";
		public static string Model => "Stand-in Phone";

		/// <summary>Since Android 8 the serial is withheld from apps: "unknown".</summary>
		public static string Serial => "unknown";

		public static class VERSION
		{
			public static string Release => "13";
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
		}
	}
}
