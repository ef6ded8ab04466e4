// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): no service is
// reached; what the app reports is written to standard error as the SDK's logcat lines, and only
// for the services started, as the real SDK drops reports of a service that was not started.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		static readonly object s_Lock = new object();
		static readonly HashSet<Type> s_Started = new HashSet<Type>();

		public static void Start(string appSecret, params Type[] services)
		{
			lock (s_Lock)
			{
				foreach (var service in services ?? new Type[0])
					if (service != null) s_Started.Add(service);
			}
		}

		internal static bool IsStarted(Type service)
		{
			lock (s_Lock)
				return s_Started.Contains(service);
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			if (!AppCenter.IsStarted(typeof(Analytics))) return;
			var values = properties == null ? "" : " " + string.Join(", ", properties);
			Console.Error.WriteLine("D/AppCenterAnalytics: event " + name + values);
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public class Crashes
	{
		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			if (exception == null || !AppCenter.IsStarted(typeof(Crashes))) return;
			Console.Error.WriteLine("D/AppCenterCrashes: error " + exception.GetType().FullName + ": " + exception.Message);
		}
	}
}
