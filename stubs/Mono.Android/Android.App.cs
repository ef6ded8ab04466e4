// Stand-in for Mono.Android's Android.App: Activity (its lifecycle driven by the device program through
// the Perform* entry points, as Android's activity thread would), the application context, the
// [Activity] attribute and the notification manager.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	/// <summary>The app's process-wide context.</summary>
	public class Application : Context
	{
		static readonly Application s_Context = new Application();

		public static Context Context => s_Context;
	}

	public class Activity : Context
	{
		readonly Android.Content.Res.Resources m_Resources = new Android.Content.Res.Resources();

		public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		public Android.Content.Res.Resources Resources => m_Resources;

		/// <summary>Set once Finish has run: the activity is going away.</summary>
		public bool IsFinishing { get; private set; }

		public virtual void Finish()
		{
			IsFinishing = true;
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
		{
		}

		/// <summary>Android's default: back leaves (finishes) the activity.</summary>
		public virtual void OnBackPressed()
		{
			Finish();
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		// Entry points the device program calls where Android's activity thread would.
		public void PerformCreate(Bundle b) => OnCreate(b);

		public void PerformStart() => OnStart();

		public void PerformResume() => OnResume();

		public void PerformPause() => OnPause();

		public void PerformStop() => OnStop();

		public void PerformDestroy() => OnDestroy();
	}

	public enum NotificationImportance
	{
		Default = 3
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
		}

		public string Description { get; set; }
	}

	/// <summary>The notification manager; no notification is shown off a phone, so a channel needs no keeping.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager Instance = new NotificationManager();

		public void CreateNotificationChannel(NotificationChannel channel)
		{
		}
	}

	/// <summary>Declares a service in the manifest.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
	}

	/// <summary>The intents a service or activity answers.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
	}

	/// <summary>A component without a screen; the app's context.</summary>
	public abstract class Service : Context
	{
	}
}
