using System;
using System.Windows.Input;
using ZennoRel.Localization;
using ZennoRel.Portable.Constants;
using ZennoRel.Portable.Interfaces;
using MobileApps.Core.Extensions;
using MobileApps.Core.Interfaces;
using Plugin.Messaging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class AboutViewModel : ViewModelBase, IAboutViewModel
    {
        /// <summary>
        /// The support mailbox; the customer-care page is the other way to reach support.
        /// </summary>
        private const string SupportEmailAddress = "customercare@vendor.example";

        private readonly IDeviceInformation m_DeviceInformation;
        private ICommand m_ContactSupport;
        private ICommand m_SendEmail;

        public AboutViewModel(ISettingsViewModel settings, IErrorHandler errorHandler, IDeviceInformation deviceInformation) : base(settings, errorHandler)
        {
            Title = Strings.about.ToUpper();
            m_DeviceInformation = deviceInformation;
        }

        public ICommand ContactSupport => m_ContactSupport ?? (m_ContactSupport = new Command(ExecuteContactSupport));

        /// <summary>
        /// The customer-care page for the member's culture; a blank culture falls back to "en-us",
        /// as on the login-trouble page.
        /// </summary>
        public string ContactUs => UrlConstants.CustomerCare.Replace("{cc}", Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode);

        public string EmailSupport => SupportEmailAddress;

        public ICommand SendEmail => m_SendEmail ?? (m_SendEmail = new Command(ExecuteSendEmail));

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        private void ExecuteContactSupport()
        {
            // Not awaited, as on the login-trouble page: the command returns before the browser
            // opens.
            Launcher.OpenAsync(new Uri(ContactUs));
        }

        private void ExecuteSendEmail()
        {
            // Like the member e-mail action, nothing happens when the device cannot send e-mail.
            if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
                CrossMessaging.Current.EmailMessenger.SendEmail(EmailSupport);
        }
    }
}
