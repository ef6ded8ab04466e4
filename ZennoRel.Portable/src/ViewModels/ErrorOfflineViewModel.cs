/*
 * Backs the offline error screen with localized texts, the app version and build, and two
 * commands. The commands ask the rest of the app, through MessagingService messages, either to
 * reload from the splash screen or to sign out. The retry button's column, span and alignment all
 * follow the configuration flag ShowReturnToLogin, so the layout changes together with whether the
 * return-to-login button is shown.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Localization;
using MobileApps.Core.Interfaces;
using Xamarin.Forms;

namespace ZennoRel.Portable.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ErrorOfflineViewModel :ViewModelBase, IErrorOfflineViewModel
    {
        private readonly IEnvironmentConfigurations m_Configurations;
        private readonly IDeviceInformation m_DeviceInformation;
        private ICommand m_ReloadApp;
        private ICommand m_ReturnToLogin;

        public ErrorOfflineViewModel(ISettingsViewModel settings, IErrorHandler errorHandler,
            IEnvironmentConfigurations configurations, IDeviceInformation deviceInformation) : base(settings, errorHandler)
        {
            m_Configurations = configurations;
            m_DeviceInformation = deviceInformation;
        }

        /// <summary>
        /// Both commands are created on first read and cached, so repeated bindings share one
        /// instance each.
        /// </summary>
        public ICommand NavigateToLogin  => m_ReturnToLogin ?? (m_ReturnToLogin = new Command(async () => await ReturnToLoginAsync()));

        public ICommand NavigateToSplash => m_ReloadApp ?? (m_ReloadApp = new Command(async () => await ReloadAppAsync()));

        public string OfflineMessage => Strings.offline_message;

        public string Reload => Strings.reload_zennorel;

        /// <summary>
        /// When the return-to-login button is shown, retry sits start-aligned in column 1 alone.
        /// Without it, retry spans both columns from column 0 and is centered.
        /// </summary>
        public LayoutOptions RetryButtonOptions => ShowReturnToLogin ? LayoutOptions.Start : LayoutOptions.Center;

        public int RetryColumn => ShowReturnToLogin ? 1 : 0;

        public int RetryColumnSpan => ShowReturnToLogin ? 1 : 2;

        public string ReturnToSignin => Strings.return_to_signin;

        /// <summary>
        /// Read from the configuration on every access. The derived layout properties raise no
        /// change notification, so a later configuration change is not announced to the view.
        /// </summary>
        public bool ShowReturnToLogin => m_Configurations.ShouldShowReturnToLoginButton;

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        private async Task ReloadAppAsync()
        {
            // Task.Delay(0) completes at once; it only gives the method an await.
            await Task.Delay(0);
            // Data teardown is requested before navigation to the splash screen, in that order.
            MessagingService.Current.SendMessage("teardown_data");
            MessagingService.Current.SendMessage("navigate_splash");
        }

        private async Task ReturnToLoginAsync()
        {
            await Task.Delay(0);
            // Push unregistration is requested before sign-out.
            MessagingService.Current.SendMessage("unregister_push_notifications");
            MessagingService.Current.SendMessage("sign_out");
        }
    }
}
