// Stand-in for Mono.Android's Android.Content: Context (the app's package, its files folder in the
// device's data folder, the system services) and ContentResolver.
using System.IO;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";
		public const string WindowService = "window";

		static readonly PackageManager s_PackageManager = new PackageManager();
		static readonly ContentResolver s_ContentResolver = new ContentResolver();

		public virtual Context ApplicationContext => Application.Context;

		public virtual PackageManager PackageManager => s_PackageManager;

		public virtual string PackageName => DeviceHost.PackageName;

		public virtual ContentResolver ContentResolver => s_ContentResolver;

		/// <summary>The app's private files folder: "files" in the device's data folder, made on first use.</summary>
		public virtual Java.IO.File FilesDir
		{
			get
			{
				var path = Path.Combine(DeviceHost.DataFolder, "files");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}

		/// <summary>The system service by name, or null when the phone has no such service.</summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case NotificationService:
					return Android.App.NotificationManager.Instance;
				case TelephonyService:
					return Android.Telephony.TelephonyManager.Instance;
				case WindowService:
					return Android.Views.WindowManager.Instance;
				default:
					return null;
			}
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
	}
}
