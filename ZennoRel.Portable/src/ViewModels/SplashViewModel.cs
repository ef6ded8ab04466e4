/*
 * Decides where app startup goes, based on whether a refresh token is saved. With no usable
 * refresh token, it marks the user as logged out. It then sends "navigate_login" on the first
 * launch of this app version and "auth_failed" on any later launch. With a token, it asks
 * subscribers to verify that the token is still active. The navigation is done by whoever listens
 * to these message keys.
 */
using System.Windows.Input;
using MobileApps.Core.Interfaces;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SplashViewModel : ViewModelBase, ISplashViewModel
    {
        private ICommand m_CheckForToken;

        private readonly IDeviceInformation m_DeviceInformation;

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        public SplashViewModel(IErrorHandler errorHandler, ISettingsViewModel settingsViewModel, IDeviceInformation deviceInformation) : base(settingsViewModel, errorHandler)
        {
            LoadingMessage = Strings.loading_message;

            m_DeviceInformation = deviceInformation;
        }

        #region Properties

        public ICommand CheckForToken => m_CheckForToken ??
                                                  (m_CheckForToken =
                                                      new Xamarin.Forms.Command(async () => await CheckForTokenAsync()));
        #endregion

        #region methods

        private async System.Threading.Tasks.Task CheckForTokenAsync()
        {
            await System.Threading.Tasks.Task.Delay(0);
            var token = Settings.CurrentToken;
            // The null-conditional treats a missing token the same as a blank refresh token.
            if (string.IsNullOrWhiteSpace(token?.RefreshToken))
            {
                Settings.IsLoggedIn = false;
                if (VersionTracking.IsFirstLaunchForCurrentVersion)
                {
                    MessagingService.Current.SendMessage("navigate_login");
                }
                else
                {
                    MessagingService.Current.SendMessage("auth_failed");
                }
                return;
            }

            // Message keys are matched as plain strings, so subscribers must use this exact text.
            MessagingService.Current.SendMessage("verfiy_that_token_is_still_active");
        }
        #endregion
    }
}
