// Stand-in for Xamarin.Firebase.Analytics: events are checked as Firebase checks them and written to
// standard error as logcat lines; nothing is sent. A name Firebase refuses is dropped with a logcat error.
using System;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly object s_Lock = new object();
		static FirebaseAnalytics s_Instance;

		static readonly Regex s_ValidName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,39}$");

		FirebaseAnalytics()
		{
		}

		public static FirebaseAnalytics GetInstance(Context context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			lock (s_Lock) return s_Instance ?? (s_Instance = new FirebaseAnalytics());
		}

		public void LogEvent(string name, Bundle parameters)
		{
			if (name == null || !s_ValidName.IsMatch(name) || name.StartsWith("firebase_", StringComparison.Ordinal)
				|| name.StartsWith("google_", StringComparison.Ordinal) || name.StartsWith("ga_", StringComparison.Ordinal))
			{
				Android.Util.Log.Error("FA", "Invalid event name. Event will not be logged (FE): " + name);
				return;
			}
			Console.Error.WriteLine("D/FA: Logging event: " + name);
		}
	}
}
