/*
 * Drives the app in a device process against the server to check push registration, sleep and
 * resume, and the offline alert. Each test takes a phone from the shared fixture. Tests that
 * restart the app reuse one data folder, so the second start sees what the first one saved.
 * Registration is checked in the app's startup output and through the server's admin endpoint,
 * which lists registrations per member id.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ZennoRel.Tests
{
	/// <summary>
	/// On the device against the server: push registration on landing on the tabs, sleep and
	/// resume, the offline alert.
	/// </summary>
	[Collection("Jobs")]
	public class PushSleepConnectivityTests
	{
		readonly JobFixture m_Jobs;

		public PushSleepConnectivityTests(JobFixture jobs)
		{
			m_Jobs = jobs;
		}

		/// <summary>
		/// Counts non-overlapping literal occurrences. The part is escaped so characters such as
		/// dots or quotes match only themselves; for example, Count of "a." in "a.a.a" is 2.
		/// </summary>
		static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

		[Fact]
		public async Task LandingOnTabs_RegistersTheTokenWithTheHubAndTheServer_OnceUntilSignOutUnregistersIt()
		{
			var data = m_Jobs.NewDataFolder();
			string token;
			using (var phone = m_Jobs.Phone(data))
			{
				// The token the device handed over at startup. It must appear in the registration
				// line and later in the unregistration line.
				token = Regex.Match(phone.Startup, "push token handed to the app: (\\S+)").Groups[1].Value;
				var shown = phone.SignIn("ben.ortiz", "ben-pass");
				Assert.Contains("MainTabsPage", shown);
				// The captured group is the hub's registration id, which the server must then list
				// under member 1002.
				var registered = Regex.Match(shown, "notification hub: registered " + Regex.Escape(token) + " tags 1002 as (\\S+)");
				Assert.True(registered.Success, shown);

				using (var http = new HttpClient())
				using (var registrations = JsonDocument.Parse(await http.GetStringAsync(m_Jobs.Server.Address + "/admin/registrations")))
					Assert.Contains(registrations.RootElement.GetProperty("1002").EnumerateArray(),
						r => r.GetProperty("PlatformRegistrationId").GetString() == registered.Groups[1].Value);
			}

			// Started again with the saved registration id: the tabs, no second registration.
			using (var phone = m_Jobs.Phone(data))
			{
				Assert.Contains("MainTabsPage", phone.Run("screen"));
				// Startup holds only the second launch's output, so the absence of a registration
				// line there means the saved registration id was reused.
				Assert.DoesNotContain("notification hub: registered", phone.Startup);

				phone.Run("tap PreferencesIcon");
				phone.Run("tap Signout");
				Assert.Contains("notification hub: unregistered " + token, phone.Run("tap OK"));
			}
		}

		[Fact]
		public void SleepAndResume_KeepThePage_AfterFiveMinutesTheSplashLeadsBackToNewTabs()
		{
			var data = m_Jobs.NewDataFolder();
			using var phone = m_Jobs.Phone(data);

			// Listeners are not doubled: one push registration, one page pushed per message.
			phone.Run("sleep");
			phone.Run("resume");
			Assert.Equal(1, Count(phone.SignIn("dev.patel", "dev-pass"), "notification hub: registered"));
			phone.Run("tap My Profile");
			phone.Run("sleep");
			phone.Run("resume");
			phone.Run("tap settings_gear_icon");
			phone.Run("back");
			var screen = phone.Run("screen");
			Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage \"My Profile\"", screen);
			Assert.Contains("tab \"My Profile\" (selected)", screen);

			// Six minutes in the background: through the splash back to new tabs, on their first tab.
			phone.Run("sleep");
			var settings = Path.Combine(data, "settings.json");
			var values = JsonNode.Parse(File.ReadAllText(settings));
			// Moves the saved background time six minutes back in ticks, so on resume the app sees
			// more than five minutes away. The value is stored as a string, hence the parse and
			// the ToString.
			values["last_backgrounded_time"] = (long.Parse((string)values["last_backgrounded_time"]) - TimeSpan.FromMinutes(6).Ticks).ToString();
			File.WriteAllText(settings, values.ToJsonString());
			phone.Run("resume");
			screen = phone.Run("screen");
			Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage \"TEAM NOTIFICATIONS\"", screen);
			Assert.Contains("tab \"TEAM NOTIFICATIONS\" (selected)", screen);
		}

		[Fact]
		public void Offline_ShowsTheOfflineAlertOnce_OnlineShowsNothing()
		{
			using var phone = m_Jobs.Phone();
			phone.Run("sleep");
			phone.Run("resume");

			phone.Run("offline");
			var screen = phone.Run("screen");
			// Exactly one Offline dialog is expected; a second one would mean the connectivity
			// change was handled twice.
			Assert.Equal(1, Count(screen, "dialog \"Offline\""));
			phone.Run("tap OK");
			phone.Run("online");
			Assert.DoesNotContain("dialog", phone.Run("screen"));
		}
	}
}
