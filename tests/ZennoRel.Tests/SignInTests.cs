/*
 * Exercises sign-in on a device process against the server. It covers the login page's version
 * labels and error messages, device registration and the terms page, restarts that reuse a saved
 * token, the login-trouble links and a refused storage permission. Tests that change server data
 * either wrap the edits in WithDataEdits or reset the server in a finally block, so later tests
 * see the original state. Restart tests keep one data folder per member, so each new phone sees
 * that member's saved token.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using ZennoRel.Localization;
using ZennoRel.Server;

namespace ZennoRel.Tests
{
	/// <summary>
	/// On the device against the server: first start and sign-in messages, sign-in with
	/// registration and terms, restart with a saved token, login trouble, storage denied.
	/// </summary>
	[Collection("Jobs")]
	public class SignInTests
	{
		readonly JobFixture m_Jobs;

		public SignInTests(JobFixture jobs)
		{
			m_Jobs = jobs;
		}

		/// <summary>
		/// Checks that the app stayed on the login page and that the error label shows the given
		/// localized text.
		/// </summary>
		static void AssertLogin(string screen, string message)
		{
			Assert.StartsWith("page LoginPage", screen);
			Assert.Contains($"label [ErrorMessage] \"{message}\"", screen);
		}

		[Fact]
		public void FirstStart_ShowsLoginWithVersion_AndEachSignInFailureItsMessage()
		{
			using var phone = m_Jobs.Phone(null, "--version-name", "3.1.4", "--version-code", "31");

			var screen = phone.Run("screen");
			Assert.StartsWith("page LoginPage", screen);
			Assert.Contains("label [VersionLabel] \"Version 3.1.4\"", screen);
			Assert.Contains("label [BuildNumberLabel] \"Build 31\"", screen);

			// An empty form gets the combined username-and-password message and a password alone
			// gets the username message. A wrong password and a member the server refuses each get
			// their own message.
			phone.Run("tap SignInButton");
			AssertLogin(phone.Run("screen"), Strings.username_and_password);
			phone.Run("type PasswordEntry x");
			phone.Run("tap SignInButton");
			AssertLogin(phone.Run("screen"), Strings.enter_username);
			AssertLogin(phone.SignIn("ann.lee", "wrong-pass"), Strings.invalid_login);
			AssertLogin(phone.SignIn("eve.novak", "eve-pass"), Strings.unauthorized);
		}

		[Fact]
		public async Task SignIn_RegistersTheDevice_AndTermsLinksSignOutAndAcceptWork()
		{
			// Resets before and after the test, so the single-registration check is not spoiled by
			// earlier tests and the state changed here does not carry over.
			m_Jobs.Server.Reset();
			try
			{
				using var phone = m_Jobs.Phone(null, "--version-name", "3.1.4");

				Assert.StartsWith("page NavigationPage > TermsAndConditionsPage", phone.SignIn("chloe.martin", "chloe-pass"));
				using (var http = new HttpClient())
				using (var registrations = JsonDocument.Parse(await http.GetStringAsync(m_Jobs.Server.Address + "/admin/registrations")))
				{
					// Single fails if the device registered more than once for this member.
					var registration = registrations.RootElement.GetProperty("1003").EnumerateArray().Single();
					Assert.NotEqual(Guid.Empty, registration.GetProperty("DeviceId").GetGuid());
					Assert.Equal("Android", registration.GetProperty("OS").GetString());
					Assert.False(string.IsNullOrEmpty(registration.GetProperty("ModelName").GetString()));
					Assert.Equal("3.1.4", registration.GetProperty("AppVersion").GetString());
				}

				Assert.Contains("open https://www.vendor.example/en-gb/terms-of-use", phone.Run("tap TermsOfUse"));
				Assert.Contains("open https://www.vendor.example/en-gb/privacy-policy", phone.Run("tap PrivacyPolicy"));
				phone.Run("tap SignOut");
				phone.Run("tap OK");
				Assert.StartsWith("page LoginPage", phone.Run("screen"));

				phone.SignIn("chloe.martin", "chloe-pass");
				phone.Run("tap AcceptTerms");
				Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage", phone.Run("screen"));
			}
			finally
			{
				m_Jobs.Server.Reset();
			}
		}

		[Fact]
		public void Restart_UsesTheSavedToken_RefreshesInsideTheMargin_AndAnUnknownRefreshTokenExpiresTheSession()
		{
			var annFolder = m_Jobs.NewDataFolder();
			var benFolder = m_Jobs.NewDataFolder();
			m_Jobs.WithDataEdits(() =>
			{
				// Tokens issued inside this block last ten minutes, so on the next start both fall
				// inside the margin.
				m_Jobs.EditData("\"tokenLifetimeSeconds\": 3600", "\"tokenLifetimeSeconds\": 600");
				using (var phone = m_Jobs.Phone(annFolder))
					Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage", phone.SignIn("ann.lee", "ann-pass"));
				using (var phone = m_Jobs.Phone(benFolder))
					Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage", phone.SignIn("ben.ortiz", "ben-pass"));
			});

			// Ann's token is inside the 15-minute margin: the refresh grant renews it for an hour.
			using (var phone = m_Jobs.Phone(annFolder))
				Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage", phone.Run("screen"));

			// Ben's token is inside the margin too, but the identity server is out of reach.
			string closed;
			// Starting and disposing a server on port 0 yields an address whose port is then
			// closed, which serves here as an unreachable identity server.
			using (var probe = ServerApp.Start("http://127.0.0.1:0", m_Jobs.DataFile))
				closed = probe.Address;
			using (var phone = m_Jobs.Phone(benFolder, "--host", "sts.service.example=" + closed))
			{
				var screen = phone.Run("screen");
				Assert.StartsWith("page ErrorPage", screen);
				Assert.Contains(Strings.offline_message, screen);
			}

			// Without this, the second member's refresh would succeed and the session-expired
			// message would not appear.
			m_Jobs.Server.ForgetRefreshTokens();
			// Ann's renewed token is active, so no refresh is asked; Ben's refresh token is unknown now.
			using (var phone = m_Jobs.Phone(annFolder))
				Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage", phone.Run("screen"));
			using (var phone = m_Jobs.Phone(benFolder))
				AssertLogin(phone.Run("screen"), Strings.session_expired);
		}

		[Fact]
		public void LoginTrouble_OpensEachHelpUrl_AndReturnsToLogin()
		{
			using var phone = m_Jobs.Phone();

			phone.Run("tap ForgotPassword");
			Assert.StartsWith("page (modal) ZennoRelNavigationPage > LoginTroublePage", phone.Run("screen"));
			Assert.Contains("open https://backoffice.vendor.example/ForgotPassword", phone.Run("tap ForgotPassword"));
			Assert.Contains("open https://backoffice.vendor.example/ForgotUsername", phone.Run("tap ForgotName"));
			Assert.Contains("open https://www.vendor.example/en-us/contact-us", phone.Run("tap ContactCustomerCare"));
			phone.Run("tap RerturnToLogin");
			Assert.StartsWith("page LoginPage", phone.Run("screen"));
		}

		[Fact]
		public void StorageDenied_SignInEndsOnTheErrorPage()
		{
			// With storage refused, sign-in still goes through and ends on the error page that
			// shows the permission message.
			using var phone = m_Jobs.Phone(null, "--deny", "Storage");

			var screen = phone.SignIn("ann.lee", "ann-pass");
			Assert.StartsWith("page ErrorPage", screen);
			Assert.Contains($"label \"{Strings.permissions_denied_error}\"", screen);
		}
	}
}
