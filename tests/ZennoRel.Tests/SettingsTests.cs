// The settings page, the profile picture, about and the links, sign out; each on the device against
// the in-process server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using SkiaSharp;
using Xunit;

namespace ZennoRel.Tests
{
	/// <summary>
	/// Each test signs in on a device process through the shared fixture. Tests that start the app
	/// twice reuse one data folder.
	/// </summary>
	[Collection("Jobs")]
	public class SettingsTests
	{
		readonly JobFixture m_Fixture;

		public SettingsTests(JobFixture fixture)
		{
			m_Fixture = fixture;
		}

		[Fact]
		public void ChosenNotificationSettingIsShownPostedAndKept_CancelChangesNothing()
		{
			var data = m_Fixture.NewDataFolder();
			using (var phone = m_Fixture.Phone(data))
			{
				phone.SignIn("dev.patel", "dev-pass", "enter PasswordEntry");
				// The tap output and the screen dump are joined, so a row that shows up in either
				// one passes the checks below.
				var page = phone.Run("tap PreferencesIcon") + phone.Run("screen");
				Assert.Contains("SettingsPage \"SETTINGS\"", page);
				foreach (var row in new[] { "[ChangeProfile]", "[Signout] \"Sign Out\"", "[About] \"About\"", "[PrivacyPolicy]", "[Terms] \"Terms of Use\"" })
					Assert.Contains(row, page);
				Assert.Contains("[OptionLabelCycles] \"Push and in-app\"", page);

				phone.Run("tap CommandCycles");
				Assert.Contains("dialog button \"Off\"", phone.Run("screen"));
				// Cancel must leave the label at its old value, so the later Off proves that only
				// a chosen option is applied.
				phone.Run("tap CANCEL");
				Assert.Contains("[OptionLabelCycles] \"Push and in-app\"", phone.Run("screen"));

				phone.Run("tap CommandCycles");
				phone.Run("tap Off");
				Assert.Contains("[OptionLabelCycles] \"Off\"", phone.Run("screen"));
			}
			// The app again on the same phone loads the settings from the server.
			using (var phone = m_Fixture.Phone(data))
			{
				// A new process on the same data folder, so the label can read Off only if the
				// choice was posted and loaded back.
				phone.Run("tap PreferencesIcon");
				Assert.Contains("[OptionLabelCycles] \"Off\"", phone.Run("screen"));
			}
		}

		[Fact]
		public void PictureIsCroppedSavedShownAndPosted_DeniedCameraOnlyAlerts()
		{
			var data = m_Fixture.NewDataFolder();
			Directory.CreateDirectory(data);
			// The picture sits beside the data folder, not inside it. A fresh guid keeps repeated
			// runs from sharing the file.
			var picture = Path.Combine(data, "..", "job11-picture-" + Guid.NewGuid().ToString("N") + ".png");
			// A blank 40 by 30 bitmap encoded as PNG. Its short side of 30 is the size the square
			// crop below must keep.
			using (var bitmap = new SKBitmap(40, 30))
			using (var image = SKImage.FromBitmap(bitmap))
			using (var file = File.Create(picture))
				image.Encode(SKEncodedImageFormat.Png, 100).SaveTo(file);

			// The picture option supplies the file picked from the library, and the deny option
			// refuses the camera permission.
			using (var phone = m_Fixture.Phone(data, "--picture", picture, "--deny", "Camera"))
			{
				phone.SignIn("ben.ortiz", "ben-pass");
				phone.Run("tap PreferencesIcon");
				phone.Run("tap ChangeProfile");
				phone.Run("tap Take Photo");
				var denied = phone.Run("screen");
				Assert.Contains("dialog \"Error\" \"ZennoRel needs storage and camera permission to take a photo.\"", denied);
				// After the refusal the server's image is still shown, so the denied path changes
				// nothing.
				Assert.Contains("image https://messaging.service.example/api/v2/Image/GetmemberImage?memberid=1002", denied);
				phone.Run("tap OK");

				phone.Run("tap ChangeProfile");
				phone.Run("tap Choose from Library");
				var saved = Path.Combine(data, "files", "images", "1002_cropped.jpg");
				Assert.Contains("image " + saved, phone.Run("screen"));
				using (var cropped = SKBitmap.Decode(saved))
					Assert.Equal((30, 30), (cropped.Width, cropped.Height));
				// The saved file and the server's copy must match byte for byte, which shows the
				// cropped picture is what was posted.
				Assert.Equal(File.ReadAllBytes(saved), ServerGet("ben.ortiz", "ben-pass", "/api/v2/Image/GetMemberImage?memberId=1002"));
			}
		}

		[Fact]
		public void AboutShowsVersionAndOpensSupport_LinksUseTheMembersCulture()
		{
			using (var phone = m_Fixture.Phone())
			{
				phone.SignIn("ben.ortiz", "ben-pass");
				phone.Run("tap PreferencesIcon");
				// The member's culture gives en-ca in the link paths.
				Assert.Contains("open https://www.belsator.com/en-ca/privacy-policy?", phone.Run("tap PrivacyPolicy"));
				Assert.Contains("open https://www.belsator.com/en-ca/terms-of-use?", phone.Run("tap Terms"));

				phone.Run("tap About");
				var about = phone.Run("screen");
				Assert.Contains("AboutPage \"ABOUT\"", about);
				Assert.Contains("[VersionLabel] \"Version 1.0.0\"", about);
				Assert.Contains("[BuildNumberLabel] \"Build 1\"", about);
				Assert.Contains("open https://www.vendor.example/en-ca/contact-us?", phone.Run("tap ContactUs"));
				Assert.Contains("email: customercare@vendor.example", phone.Run("tap EmailSupport"));
			}
		}

		[Fact]
		public void SignOutClearsUnregistersAndTheNextMemberSeesOnlyTheirData()
		{
			var data = m_Fixture.NewDataFolder();
			using (var phone = m_Fixture.Phone(data))
			{
				// Registrations are read before sign-in, so the one this device adds can be told
				// apart from any already held.
				var before = Registrations(1001);
				phone.SignIn("ann.lee", "ann-pass");
				var mine = Registrations(1001).Except(before).Single();

				phone.Run("tap PreferencesIcon");
				phone.Run("tap Signout");
				Assert.Contains("dialog \"Signed Out\" \"You have been signed out.\"", phone.Run("screen"));
				phone.Run("tap OK");
				Assert.StartsWith("page LoginPage", phone.Run("screen"));
				// The member id key must be gone from the saved settings file after sign-out.
				Assert.DoesNotContain("member_id", File.ReadAllText(Path.Combine(data, "settings.json")));
				// Unregistration may finish after the dialog, so this polls up to 50 times at 100
				// ms, about five seconds, before the final check.
				for (var i = 0; i < 50 && Registrations(1001).Contains(mine); i++)
					Thread.Sleep(100);
				Assert.DoesNotContain(mine, Registrations(1001));

				// A different member signing in on the same device must see only their own rows.
				phone.SignIn("ben.ortiz", "ben-pass");
				var rows = phone.Run("screen");
				Assert.Contains("\"Ben Ortiz advanced to Gold.", rows);
				Assert.DoesNotContain("Ann Lee", rows);
			}
		}

		/// <summary>The device ids the server holds registered for the member.</summary>
		List<string> Registrations(long memberId)
		{
			using (var client = new HttpClient())
			using (var json = JsonDocument.Parse(client.GetStringAsync(m_Fixture.Server.Address + "/admin/registrations").Result))
			{
				// A member with no entry yields an empty list instead of an exception, so Except
				// and Contains work before the first registration.
				if (!json.RootElement.TryGetProperty(memberId.ToString(), out var devices))
					return new List<string>();
				return devices.EnumerateArray().Select(d => d.GetProperty("DeviceId").GetString()).ToList();
			}
		}

		/// <summary>An API answer for the member, signed in with the client of the server's data file.</summary>
		byte[] ServerGet(string user, string password, string path)
		{
			using (var client = new HttpClient())
			using (var config = JsonDocument.Parse(File.ReadAllText(m_Fixture.DataFile)))
			{
				// A password grant with the client id and secret read from the server's data file,
				// so the request is made as the member.
				var form = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					["grant_type"] = "password", ["username"] = user, ["password"] = password, ["scope"] = "api_access",
					["client_id"] = config.RootElement.GetProperty("clientId").GetString(),
					["client_secret"] = config.RootElement.GetProperty("clientSecret").GetString(),
				});
				var answer = client.PostAsync(m_Fixture.Server.Address + "/core/connect/token", form).Result;
				using (var token = JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result))
					client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.RootElement.GetProperty("access_token").GetString());
				// The bearer header set above applies to this request. The raw bytes are returned
				// for comparison with the saved file.
				return client.GetByteArrayAsync(m_Fixture.Server.Address + path).Result;
			}
		}
	}
}
