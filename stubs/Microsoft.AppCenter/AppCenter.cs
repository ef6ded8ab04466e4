// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): no service is
// reached; what the app reports is only recorded in memory, and only for the services started,
// as the real SDK drops reports of a service that was not started.
using System;
using System.Collections.Generic;
using System.Linq;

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
		static readonly List<KeyValuePair<string, IDictionary<string, string>>> s_Events = new List<KeyValuePair<string, IDictionary<string, string>>>();

		/// <summary>The events tracked since Analytics was started, oldest first.</summary>
		public static IReadOnlyList<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents
		{
			get { lock (s_Events) return s_Events.ToList(); }
		}

		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			if (!AppCenter.IsStarted(typeof(Analytics))) return;
			var copy = properties == null ? null : new Dictionary<string, string>(properties);
			lock (s_Events)
				s_Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, copy));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public class Crashes
	{
		static readonly List<Exception> s_Errors = new List<Exception>();

		/// <summary>The errors tracked since Crashes was started, oldest first.</summary>
		public static IReadOnlyList<Exception> TrackedErrors
		{
			get { lock (s_Errors) return s_Errors.ToList(); }
		}

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			if (exception == null || !AppCenter.IsStarted(typeof(Crashes))) return;
			lock (s_Errors)
				s_Errors.Add(exception);
		}
	}
}
