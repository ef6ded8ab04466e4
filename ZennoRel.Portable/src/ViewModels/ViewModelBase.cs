/*
 * Base for the view models. It holds the settings and error handler passed in by subclasses, a
 * loading message, a command that broadcasts "navigate_preferences", and a throttle for refreshes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileApps.Core.Interfaces;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using MvvmHelpers;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ViewModelBase : BaseViewModel, IViewModelBase
    {
        private ICommand m_NavigateToPreferences;

        protected ViewModelBase(ISettingsViewModel settings, IErrorHandler errorHandler)
        {
            Settings = settings;
            ErrorHandler = errorHandler;
        }

        public string LoadingMessage { get; set; }

        public ICommand NavigateToPreferences => m_NavigateToPreferences ?? (m_NavigateToPreferences = new Xamarin.Forms.Command(async () => await NavigateToPreferencesAsync()));

        protected IErrorHandler ErrorHandler { get; set; }

        protected ISettingsViewModel Settings { get; set; }

        private DateTime LastRefreshTime { get; set; }

        /// <summary>
        /// Resets the timestamp to MinValue, so the next NeedsToRefresh call returns true.
        /// </summary>
        public virtual void Teardown()
        {
            LastRefreshTime = DateTime.MinValue;
        }

        /// <summary>
        /// Returns true when at least expirationTime has passed since the last call, and it updates
        /// the timestamp on every call whatever the result. With a 5 minute expiry, calls at 10:00,
        /// 10:03 and 10:06 give true, false, false, because each call moves the mark forward.
        /// </summary>
        protected virtual bool NeedsToRefresh(TimeSpan expirationTime)
        {
            var timePassed = DateTime.UtcNow - expirationTime >= LastRefreshTime;
            LastRefreshTime = DateTime.UtcNow;
            return timePassed;
        }

        private async Task NavigateToPreferencesAsync()
        {
            await Task.Delay(0);
            MessagingService.Current.SendMessage("navigate_preferences");
        }
    }
}
