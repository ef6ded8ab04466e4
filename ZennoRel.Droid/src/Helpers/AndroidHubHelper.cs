/*
 * Registers and unregisters this device's push token with an Azure Notification Hub, tagging each
 * registration with the member id. The hub client is created on first use from the settings'
 * current hub connection string and then reused.
 */
using System;
using System.Globalization;
using MobileApps.Core.Interfaces;
using ZennoRel.Portable.Interfaces;
using System.Collections.Generic;
using System.Linq;
using WindowsAzure.Messaging;
using Android.Content;
using Xamarin.Forms.Internals;

namespace ZennoRel.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public class AndroidHubHelper
    {
        // Variables
        private readonly IErrorHandler m_ErrorHandler;
        private readonly ISettingsViewModel m_Settings;
		private NotificationHub m_Hub;

		// Constructor
		public AndroidHubHelper(IErrorHandler errorHandler, ISettingsViewModel settings)
        {
			m_ErrorHandler = errorHandler;
            m_Settings = settings;
        }

		private NotificationHub Hub
		{
			get
			{
                if (m_Hub != null) return m_Hub;

                // The connection string is read only once, so later changes to CurrentAzureHubUrl
                // do not reach a hub that already exists.
                return m_Hub = new NotificationHub("fido", m_Settings.CurrentAzureHubUrl, Android.App.Application.Context);
			}
		}

		/// <summary>
		/// Registers device with the Azure WNS server using GCM
		/// </summary>
		/// <param name="registrationId">FCM Token id</param>
		/// <param name="memberId">MemberId</param>
		public string Register(string registrationId, long memberId)
		{
			try
            {
				// Earlier registrations for this token are removed first. A failure here is only
				// logged, and registration still goes ahead.
				Unregister(registrationId);
			}
			catch (Exception ex)
            {
				m_ErrorHandler.LogException(ex);
			}

			try
			{
				// Invariant culture keeps the tag as plain digits: 12345 becomes "12345" whatever
				// the device locale.
				var tags = new List<string> { memberId.ToString(CultureInfo.InvariantCulture) };

				var notificationRegistration = Hub.Register(registrationId, tags.ToArray());
				return notificationRegistration.RegistrationId;
			}
			catch (Exception ex)
			{
				m_ErrorHandler.LogException(ex);
                // When registration fails, callers get null instead of an exception.
                return null;
			}
		}

		/// <summary>
		/// Unregisters with the Azure WNS server using GCM
		/// </summary>
		public void Unregister(string registrationId)
        {
			// Exceptions are not caught here. Register wraps its own call, and other callers must
			// handle them.
			Hub.UnregisterAll(registrationId);
		}
	}
}
