using System;
using System.Collections.Generic;
using Android.App;
using Autofac;
using MobileApps.Core.Interfaces;
using Xunit;
using ZennoRel.Droid;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.UI.FastCell;

namespace ZennoRel.Tests
{
	/// <summary>
	/// The Android head starting as on a phone: MainActivity's create runs Forms.Init (the platform
	/// stand-in) and loads the app, whose AppInitializer.Init(new Setup()) builds the container.
	/// </summary>
	[Collection("DeviceHost")]
	public class DroidContainerTests : DataFolderTests
	{
		public DroidContainerTests()
		{
			DeviceHost.MainThreadId = Environment.CurrentManagedThreadId;
		}

		public override void Dispose()
		{
			DeviceHost.RunPending();
			base.Dispose();
		}

		[Fact]
		public void Startup_BuildsAContainer_ThatGivesEveryServiceThePagesAndAppInitializerResolve()
		{
			new MainActivity().PerformCreate(null);
			AppInitializer.Init(new Droid.Setup.Setup());
			var container = AppContainer.Current;

			var services = new[]
			{
				typeof(IErrorHandler), typeof(IFFImageLogger), typeof(ISettingsViewModel), typeof(IFirebaseAnalytics),
				typeof(IPushNotificationHelper), typeof(IDeviceInformation), typeof(IEnvironmentConfigurations),
				typeof(INativeHandler), typeof(IFileHelper), typeof(ICropImage), typeof(IFastCellCache),
				typeof(IPermissionsHelper), typeof(INavigationService), typeof(IUpgradeViewModel), typeof(IErrorOfflineViewModel),
				typeof(IHttpHelper), typeof(ISplashViewModel), typeof(ITermsViewModel), typeof(IDataManager),
				typeof(IDataManagerHelper), typeof(ILoginViewModel), typeof(IMediaHelper), typeof(IMemberViewModel),
				typeof(IZennoRelUserPreferencesViewModel), typeof(INotificationsViewModel), typeof(IVersionViewModel),
				typeof(IAboutViewModel), typeof(IRegistrationViewModel), typeof(ILoginTroubleViewModel), typeof(IRetirementViewModel)
			};
			var missing = new List<string>();
			foreach (var service in services)
			{
				try
				{
					if (container.Resolve(service) == null) missing.Add(service.Name + ": null");
				}
				catch (Exception e)
				{
					missing.Add(service.Name + ": " + e.GetBaseException().Message);
				}
			}

			Assert.Empty(missing);
			// InitTracker ran on the one instance that TrackEvent and TrackScreen later use.
			Assert.Same(container.Resolve<IFirebaseAnalytics>(), container.Resolve<IFirebaseAnalytics>());
			Assert.NotNull(AppInitializer.MessageCenter);
		}
	}
}
