/*
 * Backs the sign-in help screen with four commands created in the constructor. Each command either
 * opens a web page in the system browser through Launcher or sends a message to close this page.
 * Version and build strings come from the injected device information, and the contact page is
 * localized with the culture code held in Settings.
 */
using System;
using System.Windows.Input;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Localization;
using MobileApps.Core.Extensions;
using MobileApps.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZennoRel.Portable.ViewModels
{
    public class LoginTroubleViewModel: ViewModelBase, ILoginTroubleViewModel
    {
        private readonly IDeviceInformation m_DeviceInformation;
        public ICommand ForgotBelsatorUsername { get; set; }

        public ICommand ForgotPassword { get; set; }

        public ICommand ReturnToLoginPage { get; set; }

        public ICommand ContactCustomerCare { get; set; }
        

        public LoginTroubleViewModel(ISettingsViewModel settings, IErrorHandler errorHandler, IDeviceInformation deviceInformation) : base(settings, errorHandler)
        {

            Title = "LOGIN ASSISTANCE";
            // These commands are built eagerly here, not lazily cached as in the other view
            // models, and their setters allow them to be replaced.
            ForgotBelsatorUsername = new Command(ExecuteForgotBelsatorUsername);
            ForgotPassword = new Command(ExecuteForgotPassword);
            ReturnToLoginPage = new Command(ExecuteReturnToLoginPage);
            ContactCustomerCare = new Command(ExecuteContactCustomerCare);
            m_DeviceInformation = deviceInformation;
        }

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        private void ExecuteContactCustomerCare()
        {
            // A blank culture code falls back to en-us. The value fills the {cc} placeholder, so a
            // stored code of en-ca yields a path segment of en-ca.
            var culture = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;
            const string url = "https://www.vendor.example/{cc}/contact-us?utm_source=zennorel&utm_medium=app";

            // The task returned by Launcher.OpenAsync is discarded, so the command returns before
            // the browser opens and does not observe any failure from it.
            Launcher.OpenAsync(new Uri(url.Replace("{cc}", culture)));
        }

        private void ExecuteForgotBelsatorUsername()
        {
            Launcher.OpenAsync(new Uri("https://backoffice.vendor.example/ForgotUsername?utm_source=zennorel&utm_medium=app"));
        }

        private void ExecuteForgotPassword()
        {
            Launcher.OpenAsync(new Uri("https://backoffice.vendor.example/ForgotPassword?utm_source=zennorel&utm_medium=app"));
        }

        private void ExecuteReturnToLoginPage()
        {
            // Closing the page is left to whichever subscriber handles this message.
            MessagingService.Current.SendMessage("pop_login_trouble_page");
        }
    }
}
