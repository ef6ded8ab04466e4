/*
 * Backs the page shown when this app version has been retired. It builds text from the stored
 * retirement URL and the device's version info, opens that URL in the system browser, and
 * broadcasts "sign_out" to go back to login. A blank URL or a failed launch is reported as an
 * error alert instead of being thrown.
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
    public class RetirementViewModel : ViewModelBase, IRetirementViewModel
    {
        private ICommand m_OpenRetirementInfoUrl;

        private readonly IDeviceInformation m_DeviceInformation;

        public RetirementViewModel(ISettingsViewModel settings, IErrorHandler errorHandler,
            IDeviceInformation deviceInformation) : base(settings, errorHandler)
        {
            ReturnToLoginPage = new Xamarin.Forms.Command(ExecuteReturnToLoginPage);
            m_DeviceInformation = deviceInformation;
        }
        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand OpenRetirementInfoUrl => m_OpenRetirementInfoUrl ?? (m_OpenRetirementInfoUrl = new Xamarin.Forms.Command(async () => await OpenRetirementInfoUrlAsync()));

        public ICommand ReturnToLoginPage { get; set; }

        /// <summary>
        /// The retirement URL fills the {0} placeholder of the localized text.
        /// </summary>
        public string RetirementBlurb => string.Format(Strings.has_be_retired, Settings.RetirementUrl);

        public string RetirementDetailsLink => Settings.RetirementUrl;

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        private async Task OpenRetirementInfoUrlAsync()
        {
            // Delay(0) returns an already completed task, so execution continues at once without
            // yielding.
            await Task.Delay(0);

            // Checked first because constructing a Uri from a null or empty string throws.
            if (Settings.RetirementUrl.IsBlank())
            {
                MessagingUtils.SendAlert(Strings.error, Strings.retirement_error);
                return;
            }

            try
            {
                // The catch also covers a malformed or relative URL, which makes the Uri
                // constructor throw before the launcher is reached.
                await Launcher.OpenAsync(new Uri(Settings.RetirementUrl));
            }
            catch (Exception)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.retirement_error);
            }
        }

        private void ExecuteReturnToLoginPage()
        {
            MessagingService.Current.SendMessage("sign_out");
        }
    }
}
