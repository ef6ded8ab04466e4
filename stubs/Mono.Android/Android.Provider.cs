// Stand-in for Mono.Android's Android.Provider.Settings.Secure: the phone's secure settings. ANDROID_ID is
// made once per install (16 hex digits, kept in the device's data folder); other names are unset.
using System;
using System.IO;
using Android.App;
using Android.Content;

namespace Android.Provider
{
	public sealed class Settings : Java.Lang.Object
	{
		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			static readonly object s_Lock = new object();

			public static string GetString(ContentResolver resolver, string name)
			{
				if (resolver == null) throw new ArgumentNullException(nameof(resolver));
				if (name != AndroidId) return null;
				lock (s_Lock)
				{
					var path = Path.Combine(DeviceHost.DataFolder, "android_id");
					if (File.Exists(path)) return File.ReadAllText(path).Trim();
					var id = Guid.NewGuid().ToString("N").Substring(0, 16);
					Directory.CreateDirectory(DeviceHost.DataFolder);
					File.WriteAllText(path, id);
					return id;
				}
			}
		}
	}
}
