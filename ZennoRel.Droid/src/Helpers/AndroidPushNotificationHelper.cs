/*
 * Starts and stops push registration on Android by passing the stored platform token to the Azure
 * hub helper on a background task. The services are resolved from AppContainer on every property
 * access, while the hub helper is built once and then reused. Registration runs only when a token
 * is stored under "PNSToken" and no Azure registration id is saved yet. The resulting id is then
 * passed to the registration view model's command.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Xamarin.Forms.Internals;
using FirebaseAnalytics = Firebase.Analytics.FirebaseAnalytics;
using MobileApps.Core.Extensions;
using MobileApps.Core.Interfaces;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using Autofac;

using Application = Xamarin.Forms.Application;

namespace ZennoRel.Droid.Helpers
{
    /// <summary>
    /// AndroidPushNotificationHelper
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AndroidPushNotificationHelper : IPushNotificationHelper
    {
        /// <summary>
        /// Created on the first successful access to HubHelper and kept for the lifetime of this
        /// object.
        /// </summary>
        private AndroidHubHelper m_HubHelper;

        private IErrorHandler ErrorHandler => AppContainer.Current.Resolve<IErrorHandler>();
        private ISettingsViewModel Settings => AppContainer.Current.Resolve<ISettingsViewModel>();
        private IRegistrationViewModel Registration => AppContainer.Current.Resolve<IRegistrationViewModel>();
        private AndroidHubHelper HubHelper
        {
            get
            {
                if (m_HubHelper != null) return m_HubHelper;

                // Returns null without caching when a dependency cannot be resolved, so a later
                // access tries again.
                if (ErrorHandler.IsNull() || Settings.IsNull())
                    return null;

                return m_HubHelper = new AndroidHubHelper(ErrorHandler, Settings);
            }
        }

        /// <summary>
        /// Register For Push Notifications
        /// </summary>
        public void RegisterForPushNotifications()
        {
            try
            {
                // The work runs in the background and is not awaited, so this method returns
                // before registration finishes; a failure there is logged when the task faults.
                Task.Run(() =>
                {
                    Application.Current.Properties.TryGetValue("PNSToken", out var token);

                    if (token != null)
                    {
                        // A saved Azure registration id means the device is already registered, so
                        // nothing is sent again.
                        if (string.IsNullOrEmpty(Settings.AzureRegistrationId))
                        {
                            var registrationId = HubHelper?.Register(token.ToString(), Settings.MemberId);

                            // The id can be null, either because the hub helper was unavailable or
                            // because registration failed; it goes to the command unchanged.
                            Registration?.RegisterDeviceAfterGcmOrApple.Execute(registrationId);
                        }
                    }
                }).ContinueWith(t => Android.Util.Log.Error(GetType().Name, t.Exception.InnerException.Message),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Only errors raised while scheduling the task end up here; errors inside the task
                // go to the continuation.
                Android.Util.Log.Error(GetType().Name, ex.Message);
            }
        }


        /// <summary>
        /// Unregister For Push Notifications
        /// </summary>
        public void UnRegisterPushNotifications()
        {
            try
            {
                Task.Run(() =>
                {
                    Application.Current.Properties.TryGetValue("PNSToken", out var token);

                    if (token != null)
                    {
                        // Hub errors are not caught here. They fault the task, and the
                        // continuation below logs them.
                        HubHelper.Unregister(token.ToString());
                    }
                }).ContinueWith(t => Android.Util.Log.Error(GetType().Name, t.Exception.InnerException.Message),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(GetType().Name, ex.Message);
            }
        }
    }
}
