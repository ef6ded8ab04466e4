/*
 * Checks the portable settings helper against a fixed environment configuration. Wiping stored
 * values falls back to defaults, while the URLs and the environment still come from the
 * configuration. Clearing also removes the bearer header from the API client built over the same
 * settings. Clearing the user keeps the device id when the settings are loaded afresh from the
 * data folder.
 */
using System;
using MobileApps.Core.DataObjects;
using MobileApps.Core.Identity;
using Xunit;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Tests
{
	/// <summary>
	/// Helpers.Settings over the Plugin.Settings stand-in, which keeps its file in the device's data folder.
	/// </summary>
	[Collection("DeviceHost")]
	public class PortableSettingsTests : DataFolderTests
	{
		/// <summary>
		/// Fixed configuration handed to each settings instance. The Clear test expects all four of
		/// these values to survive, so changing one means changing the matching assertion.
		/// </summary>
		sealed class Environment : IEnvironmentConfigurations
		{
			public string AzureHubUrl => "Endpoint=sb://hub.test/";

			public EndpointInfo EndpointConfig => new EndpointInfo
			{
				CurrentBaseUrl = "https://messaging.service.example/api/v2/",
				CurrentEnvironment = "Prod",
				CurrentIdentityServerUrl = "https://sts.service.example/core"
			};

			public bool ShouldShowReturnToLoginButton => false;
		}

		[Fact]
		public void Clear_WipesTheStoredValues_ButKeepsTheEnvironment()
		{
			var settings = new Portable.Helpers.Settings(new Environment());
			settings.MemberId = 42;
			settings.FirstLogin = false;
			settings.AddOrUpdateValue("filter_3", false);

			settings.Clear();

			Assert.Equal("https://messaging.service.example/api/v2/", settings.CurrentBaseUrl);
			Assert.Equal("https://sts.service.example/core", settings.CurrentIdentityServerUrl);
			Assert.Equal("Endpoint=sb://hub.test/", settings.CurrentAzureHubUrl);
			Assert.Equal("Prod", settings.CurrentEnvironment);
			// The defaults after a wipe are -1 for no member and FirstLogin true. A missing key
			// yields the caller's default, which is true here and not the false that was stored.
			Assert.Equal(-1, settings.MemberId);
			Assert.True(settings.FirstLogin);
			Assert.True(settings.GetValueOrDefault("filter_3", true));
		}

		[Fact]
		public void SignOut_TakesTheBearerTokenOffTheApiClient()
		{
			var settings = new Portable.Helpers.Settings(new Environment());
			// The test expects the client returned here to follow the settings it was given, so
			// after Clear its Authorization header is gone.
			var http = new Portable.Helpers.HttpHelper(settings, null);
			settings.SaveToken(new IdentityToken { AccessToken = "access" });
			Assert.Equal("Bearer access", http.GetClient().DefaultRequestHeaders.Authorization.ToString());

			settings.Clear();

			Assert.Null(http.GetClient().DefaultRequestHeaders.Authorization);
		}

		[Fact]
		public void ClearUser_ForgetsTheMember_ButKeepsTheDevice()
		{
			var settings = new Portable.Helpers.Settings(new Environment());
			var deviceId = Guid.NewGuid();
			settings.DeviceId = deviceId;
			settings.MemberId = 42;
			settings.CountryCode = "ca";
			settings.SaveToken(new IdentityToken { RefreshToken = "refresh" });

			settings.ClearUser();

			// A second instance reads the stored values back, so the assertions check what was
			// persisted and not the first instance's memory.
			var reloaded = new Portable.Helpers.Settings(new Environment());
			Assert.Equal(-1, reloaded.MemberId);
			Assert.Equal(string.Empty, reloaded.CountryCode);
			Assert.Null(reloaded.CurrentToken);
			Assert.Equal(deviceId, reloaded.DeviceId);
		}
	}
}
