// Stand-in for Xamarin.Azure.NotificationHubs.Android (WindowsAzure.Messaging.NotificationHub): a plain
// stand-in of the push service. Registrations are kept in memory per hub (path + endpoint), each with
// the device's push handle and its tags, under a new registration id; nothing is sent anywhere. What the
// service receives is printed as a line by the device ("notification hub: …").
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace WindowsAzure.Messaging
{
	public class Registration : Java.Lang.Object
	{
		internal Registration(string registrationId, string pnsHandle, string[] tags)
		{
			RegistrationId = registrationId;
			PNSHandle = pnsHandle;
			Tags = tags;
		}

		public string RegistrationId { get; }

		internal string PNSHandle { get; }

		internal string[] Tags { get; }
	}

	public class NotificationHub : Java.Lang.Object
	{
		// The service side: hub key → registrations.
		static readonly Dictionary<string, List<Registration>> s_Hubs = new Dictionary<string, List<Registration>>();

		readonly string m_HubKey;

		/// <summary>The connection string must name the hub's endpoint ("Endpoint=sb://…;…").</summary>
		public NotificationHub(string notificationHubPath, string connectionString, Context context)
		{
			if (string.IsNullOrEmpty(notificationHubPath)) throw new ArgumentException("notificationHubPath");
			if (context == null) throw new ArgumentNullException(nameof(context));
			var endpoint = (connectionString ?? string.Empty).Split(';')
				.Select(part => part.Trim())
				.FirstOrDefault(part => part.StartsWith("Endpoint=", StringComparison.OrdinalIgnoreCase));
			if (endpoint == null || endpoint.Length == "Endpoint=".Length)
				throw new ArgumentException("Endpoint is required in the connection string", nameof(connectionString));
			m_HubKey = endpoint.Substring("Endpoint=".Length) + notificationHubPath;
		}

		/// <summary>Registers the push handle with the tags; a handle already registered gets them anew.</summary>
		public Registration Register(string pnsHandle, params string[] tags)
		{
			if (string.IsNullOrWhiteSpace(pnsHandle)) throw new ArgumentException("pnsHandle");
			lock (s_Hubs)
			{
				if (!s_Hubs.TryGetValue(m_HubKey, out var registrations))
					s_Hubs[m_HubKey] = registrations = new List<Registration>();
				registrations.RemoveAll(r => r.PNSHandle == pnsHandle);
				var registration = new Registration(Guid.NewGuid().ToString("N"), pnsHandle, (tags ?? new string[0]).Distinct().ToArray());
				registrations.Add(registration);
				DeviceHost.Print("notification hub: registered " + pnsHandle + " tags " + string.Join(",", registration.Tags) + " as " + registration.RegistrationId);
				return registration;
			}
		}

		/// <summary>Removes every registration of the push handle.</summary>
		public void UnregisterAll(string pnsHandle)
		{
			if (string.IsNullOrWhiteSpace(pnsHandle)) throw new ArgumentException("pnsHandle");
			lock (s_Hubs)
			{
				var removed = s_Hubs.TryGetValue(m_HubKey, out var registrations) ? registrations.RemoveAll(r => r.PNSHandle == pnsHandle) : 0;
				DeviceHost.Print("notification hub: unregistered " + pnsHandle + " (" + removed + " registrations)");
			}
		}
	}
}
