/*
 * Builds the app's Autofac container once and then creates the MessageCenter from it. Init returns
 * early when the current container already has IMemberViewModel registered. Otherwise it registers
 * dependencies, runs the platform setup hook, starts the analytics tracker and constructs
 * MessageCenter, in that order, because each later step resolves services from the new container.
 */
using Autofac;
using FormsToolkit;
using ZennoRel.Portable.Data;
using ZennoRel.Portable.Device;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Membership;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Notification;
using ZennoRel.Portable.Settings;
using ZennoRel.Portable.ViewModels;
using IVersionViewModel = ZennoRel.Portable.Interfaces.IVersionViewModel;
using MobileApps.Core.Interfaces;

namespace ZennoRel.Portable.Setup
{
	public static class AppInitializer
	{
		/// <summary>
		/// Reads AppContainer.Current on every access, so it sees the container assigned at the end
		/// of RegisterDependencies.
		/// </summary>
		private static IContainer Container => AppContainer.Current;

		public static MessageCenter MessageCenter { get; private set; }

		public static void Init(ISetup setup)
		{
			// IMemberViewModel serves as the marker that registration already ran. On a repeat
			// call, MessageCenter keeps the instance from the first run.
			if (Container != null && HasADependencyBeenRegistered())
			{
				return;
			}

			RegisterDependencies(setup);

			setup.MakeOSSpecificUpdates(Container.Resolve<IVersionViewModel>(), Container.Resolve<IErrorHandler>());

			var tracker = Container.Resolve<IFirebaseAnalytics>();
			tracker.InitTracker();

			RegisterMessageCenter();
		}

		static bool HasADependencyBeenRegistered()
		{
			return Container.IsRegistered<IMemberViewModel>();
		}

		private static void RegisterDependencies(ISetup setup)
		{
			var builder = new ContainerBuilder();

			builder.RegisterType<Helpers.ErrorHandler>().SingleInstance().As<IErrorHandler>();
			builder.RegisterType<FFImageLogger>().SingleInstance().As<IFFImageLogger>();
			builder.RegisterType<Helpers.Settings>().SingleInstance().As<ISettingsViewModel>();

			// The platform setup receives the builder after the first three registrations and
			// before the rest. In Autofac the last registration of a service becomes its default,
			// so the registrations below replace any the setup made for the same services.
			setup.Init(builder);

			builder.RegisterType<PermissionsHelper>().SingleInstance().As<IPermissionsHelper>();

			builder.RegisterType<Helpers.NavigationService>().SingleInstance().As<INavigationService>();

			builder.RegisterType<UpgradeViewModel>().SingleInstance().As<IUpgradeViewModel>();
			builder.RegisterType<ErrorOfflineViewModel>().SingleInstance().As<IErrorOfflineViewModel>();

			builder.RegisterType<HttpHelper>().SingleInstance().As<IHttpHelper>();

			builder.RegisterType<SplashViewModel>().SingleInstance().As<ISplashViewModel>();
			builder.RegisterType<TermsViewModel>().SingleInstance().As<ITermsViewModel>();

			builder.RegisterType<ZennoRelSqLiteManager>().SingleInstance().As<IDataManager>();
			// OnActivating runs once, on the first resolve of this singleton. The async lambda
			// becomes async void, so resolution returns before CreateTablesAsync finishes, and its
			// result is discarded.
			builder.RegisterType<DataManagerHelper>().SingleInstance().As<IDataManagerHelper>().OnActivating(async e => await e.Instance.CreateTablesAsync());

			builder.RegisterType<LoginViewModel>().SingleInstance().As<ILoginViewModel>();
			builder.RegisterType<CrossMediaHelper>().SingleInstance().As<IMediaHelper>();
			builder.RegisterType<MemberViewModel>().SingleInstance().As<IMemberViewModel>();

			builder.RegisterType<ZennoRelUserPreferencesViewModel>().SingleInstance().As<IZennoRelUserPreferencesViewModel>();
			builder.RegisterType<NotificationsViewModel>().SingleInstance().As<INotificationsViewModel>();
			builder.RegisterType<VersionViewModel>().SingleInstance().As<IVersionViewModel>();
			builder.RegisterType<AboutViewModel>().SingleInstance().As<IAboutViewModel>();
			builder.RegisterType<RegistrationViewModel>().SingleInstance().As<IRegistrationViewModel>();
			builder.RegisterType<LoginTroubleViewModel>().SingleInstance().As<ILoginTroubleViewModel>();
			builder.RegisterType<RetirementViewModel>().SingleInstance().As<IRetirementViewModel>();

			AppContainer.Current = builder.Build();
		}

		private static void RegisterMessageCenter()
		{
			var container = AppContainer.Current;
			// Resolving IDataManagerHelper here is what first activates it and starts table
			// creation. Subscribe still has to be called on the new MessageCenter before its
			// handlers run.
			MessageCenter = new MessageCenter(
				container.Resolve<IDataManagerHelper>(),
				container.Resolve<IZennoRelUserPreferencesViewModel>(),
				container.Resolve<ILoginViewModel>(),
				container.Resolve<IMemberViewModel>(),
				container.Resolve<INotificationsViewModel>(),
				container.Resolve<ISplashViewModel>(),
				container.Resolve<IVersionViewModel>(),
				container.Resolve<IRegistrationViewModel>(),
				container.Resolve<IPushNotificationHelper>(),
				container.Resolve<ILoginTroubleViewModel>());
		}
	}
}
