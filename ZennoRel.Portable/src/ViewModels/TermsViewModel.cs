/*
 * Drives the terms screen. Two commands open the terms of use and the privacy policy in the
 * browser for the user's culture. AcceptTerms posts the acceptance to the server and then
 * broadcasts "member_has_accepted_terms". SignOut broadcasts "sign_out". If the post fails, the
 * user sees an alert and the exception is logged, and no acceptance message is sent.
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
    public class TermsViewModel : ViewModelBase, ITermsViewModel
    {
        private readonly IHttpHelper m_HttpHelper;

        private ICommand m_AcceptTerms;
        private ICommand m_SignOut;

        public ICommand TermsOfUse { get; set; }

        public ICommand PrivacyAndCookiePolicy { get; set; }

        public TermsViewModel(IHttpHelper httpHelper, ISettingsViewModel settings, IErrorHandler errorHandler) : base(settings, errorHandler)
        {
            m_HttpHelper = httpHelper;

            TermsOfUse = new Xamarin.Forms.Command(ExecuteTermsOfUse);
            PrivacyAndCookiePolicy = new Xamarin.Forms.Command(ExecutePrivacyAndCookiePolicy);
        }

        public ICommand AcceptTerms => m_AcceptTerms ??
                                                (m_AcceptTerms =
                                                    new Xamarin.Forms.Command(async () => await AcceptTermsAsync()));

        public ICommand SignOut =>
            m_SignOut ?? (m_SignOut = new Xamarin.Forms.Command(async () => await SignOutAsync()));

        /// <summary>
        /// Only delegates to the base, which resets the refresh timestamp.
        /// </summary>
        public override void Teardown()
        {
            base.Teardown();
        }

        private void ExecuteTermsOfUse()
        {
            // A blank culture code falls back to "en-us". Every "{cc}" token in the template is
            // replaced, so a code of "fr-fr" puts "fr-fr" in each such spot.
            var cc = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;
            var url = AppConstants.TERMS_OF_USE.Replace("{cc}", cc);
            Launcher.OpenAsync(new Uri(url));
        }

        private void ExecutePrivacyAndCookiePolicy()
        {
            var cc = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;
            var url = AppConstants.PRIVACY_POLICY.Replace("{cc}", cc);
            Launcher.OpenAsync(new Uri(url));
        }

        private async Task AcceptTermsAsync()
        {
            try
            {
                // The acceptance message follows only when the post completes without an
                // exception.
                await m_HttpHelper.PostAsync(true, "Terms/AcceptTermsAndConditions", nameof(AcceptTermsAsync));
                MessagingService.Current.SendMessage("member_has_accepted_terms");
            }
            catch (Exception ex)
            {
                // The user gets a generic alert, while the full exception goes to the error
                // handler.
                MessagingUtils.SendAlert(Strings.error, Strings.setting_update_error);
                ErrorHandler.LogException(ex);
            }
        }

        private async Task SignOutAsync()
        {
            await Task.Delay(0);
            MessagingService.Current.SendMessage("sign_out");
        }
    }
}
