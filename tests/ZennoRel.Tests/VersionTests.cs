/*
 * Checks what the app shows for the server's version answer, for an unreachable server and after
 * its own version rises, on a device process against the server. The version tests rewrite the
 * Android entry of the server data with EditData inside WithDataEdits, so each change lasts only
 * for that block. The helpers poll the screen while the app retries and count rows in the
 * notification database.
 */
using System;
using System.IO;
using SQLite;
using Xunit;
using ZennoRel.Server;

namespace ZennoRel.Tests
{
	/// <summary>
	/// The version check at the splash, the upgrade and retirement pages, the error page and the reset
	/// after an upgrade of the app, on the device against the server.
	/// </summary>
	[Collection("Jobs")]
	public class VersionTests
	{
		/// <summary>
		/// The exact text of the Android version entry in the server data. EditData replaces it as
		/// a literal, so it must match the file character for character.
		/// </summary>
		const string Android110 = "\"versionNumber\": \"1.1.0\", \"isBreaking\": false, \"url\": \"https://play.google.com/store/apps/details?id=com.zennorel.app\"";
		const string RetirementUrl = "https://www.vendor.example/retired";

		readonly JobFixture m_Fixture;

		public VersionTests(JobFixture fixture)
		{
			m_Fixture = fixture;
		}

		[Fact]
		public void BreakingVersion_ShowsTheUpgradePage()
		{
			m_Fixture.WithDataEdits(() =>
			{
				// Setting isBreaking to true makes the 1.1.0 entry demand an upgrade from the
				// running 1.0.0.
				m_Fixture.EditData(Android110, Android110.Replace("false", "true"));
				using var phone = m_Fixture.Phone();

				var screen = phone.SignIn("ann.lee", "ann-pass");
				Assert.Contains("page UpgradePage", screen);
				Assert.Contains("[v1.0.0]", screen);
				Assert.Contains("open https://play.google.com/store/apps/details?id=com.zennorel.app", phone.Run("tap UpdateApp"));
				phone.Run("tap ReturnToLogin");
				Assert.Contains("dialog \"Signed Out\"", phone.Run("screen"));
				phone.Run("tap OK");
				Assert.Contains("page LoginPage", phone.Run("screen"));

				// An empty url makes tapping update show the error dialog instead of opening a
				// page.
				m_Fixture.EditData("\"isBreaking\": true, \"url\": \"https://play.google.com/store/apps/details?id=com.zennorel.app\"", "\"isBreaking\": true, \"url\": \"\"");
				Assert.Contains("page UpgradePage", phone.SignIn("ann.lee", "ann-pass"));
				phone.Run("tap UpdateApp");
				Assert.Contains("dialog \"Error\" \"The update page could not be opened.\"", phone.Run("screen"));
			});
		}

		[Fact]
		public void RetirementVersion_ShowsTheRetirementPage()
		{
			m_Fixture.WithDataEdits(() =>
			{
				// A version of 999.99 padded with spaces. The test expects the retirement page for
				// it, not the upgrade page.
				m_Fixture.EditData(Android110, "\"versionNumber\": \" 999.99 \", \"isBreaking\": true, \"url\": \"" + RetirementUrl + "\"");
				using var phone = m_Fixture.Phone();

				var screen = phone.SignIn("ann.lee", "ann-pass");
				Assert.Contains("page RetirementPage", screen);
				Assert.Contains("You can find out more at " + RetirementUrl, screen);
				Assert.Contains("open " + RetirementUrl, phone.Run("tap RetireApp"));
				phone.Run("tap RerturnToLogin");
				phone.Run("tap OK");
				Assert.Contains("page LoginPage", phone.Run("screen"));
			});
		}

		/// <summary>A second server plays the stopped one: its port is closed, then it is started again on it.</summary>
		[Fact]
		public void ServerStopped_ShowsTheErrorPage()
		{
			var folder = m_Fixture.NewDataFolder();
			using (var phone = m_Fixture.Phone(folder))
				phone.SignIn("ann.lee", "ann-pass");
			string address;
			// A probe server on port 0 takes a free port and is then disposed, leaving an address
			// where nothing answers until a server is started there again below.
			using (var probe = ServerApp.Start("http://127.0.0.1:0", m_Fixture.DataFile))
				address = probe.Address;
			var hosts = new[] { "--host", "messaging.service.example=" + address, "--host", "sts.service.example=" + address };

			using (var phone = m_Fixture.Phone(folder, hosts))
			{
				Assert.Contains("cannot reach the server", WaitFor(phone, "page ErrorPage"));
				phone.Run("tap ReloadApp");
				Assert.Contains("page SplashPage", phone.Run("screen"));
				// Starting a server on the same address lets the retrying app get through without
				// a new launch.
				using (ServerApp.Start(address, m_Fixture.DataFile))
					Assert.Contains("You earned a Double PIB bonus", WaitFor(phone, "MainTabsPage"));
			}

			using (var phone = m_Fixture.Phone(folder, hosts))
			{
				WaitFor(phone, "page ErrorPage");
				phone.Run("tap ReturnToLogin");
				Assert.Contains("dialog \"Signed Out\"", phone.Run("screen"));
				phone.Run("tap OK");
				Assert.Contains("page LoginPage", phone.Run("screen"));
			}
		}

		[Fact]
		public void NewerAppVersion_ClearsSettingsAndRebuildsTheDatabase()
		{
			var folder = m_Fixture.NewDataFolder();
			var database = Path.Combine(folder, "files", "notifications.db");
			using (var phone = m_Fixture.Phone(folder))
				Assert.Contains("MainTabsPage", phone.SignIn("ann.lee", "ann-pass"));
			// The first sign-in must have stored notifications; otherwise the zero after the
			// upgrade would prove nothing.
			Assert.NotEqual(0, Count(database));

			// A higher version name on the same folder makes the app clear its settings, so it
			// shows the login page and empties the table.
			using (var phone = m_Fixture.Phone(folder, "--version-name", "1.1.0"))
			{
				var screen = phone.Run("screen");
				Assert.Contains("page LoginPage", screen);
				Assert.Contains("Version 1.1.0", screen);
			}
			Assert.Equal(0, Count(database));
		}

		/// <summary>The screen once it shows the text (the app's HTTP retries take some seconds).</summary>
		static string WaitFor(DeviceDriver phone, string text)
		{
			// Forty tries one second apart, about forty seconds, before giving up with a
			// TimeoutException that names the text.
			for (var i = 0; i < 40; i++)
			{
				var screen = phone.Run("screen");
				if (screen.Contains(text))
					return screen;
				phone.Run("wait 1");
			}
			throw new TimeoutException("Never on the screen: " + text);
		}

		static int Count(string database)
		{
			// The database is opened read-only, so counting does not change the database the app
			// uses.
			using var connection = new SQLiteConnection(database, SQLiteOpenFlags.ReadOnly);
			return connection.ExecuteScalar<int>("select count(*) from MemberNotificationMessage");
		}
	}
}
