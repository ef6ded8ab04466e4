/*
 * Backs the page shown when a newer app version is required. It shows an update blurb with the
 * current version, opens the stored upgrade URL in the browser, and broadcasts "sign_out" to go
 * back to login. A blank URL or a failed launch produces an error alert instead of an exception.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Interfaces;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class UpgradeViewModel : ViewModelBase, IUpgradeViewModel
    {
        private ICommand m_OpenUpdateUrl;

        private readonly IDeviceInformation m_DeviceInformation;

        public ICommand ReturnToLoginPage { get; set; }

        public UpgradeViewModel(ISettingsViewModel settings, IErrorHandler errorHandler,
            IDeviceInformation deviceInformation) : base(settings, errorHandler)
        {
            ReturnToLoginPage = new Xamarin.Forms.Command(ExecuteReturnToLoginPage);
            m_DeviceInformation = deviceInformation;
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand OpenUpdateUrl => m_OpenUpdateUrl ?? (m_OpenUpdateUrl = new Xamarin.Forms.Command(async () => await OpenUpdateUrlAsync()));

        /// <summary>
        /// Uses Replace rather than string.Format, so other braces in the localized text cannot
        /// cause a format error. For example, version "2.3" gives "[v2.3]".
        /// </summary>
        public string UpdateBlurb => Strings.need_to_update.Replace("{0}", $"[v{m_DeviceInformation.AppVersionName}]");

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        private async Task OpenUpdateUrlAsync()
        {
            await Task.Delay(0);

            // Checked first because constructing a Uri from a null or empty string throws.
            if (Settings.UpgradeUrl.IsBlank())
            {
                MessagingUtils.SendAlert(Strings.error, Strings.upgrade_error);
                return;
            }

            try
            {
                // The catch also covers a malformed URL rejected by the Uri constructor.
                await Launcher.OpenAsync(new Uri(Settings.UpgradeUrl));
            }
            catch (Exception)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.upgrade_error);
            }
        }

        private void ExecuteReturnToLoginPage()
        {
            MessagingService.Current.SendMessage("sign_out");
        }
    }
}
