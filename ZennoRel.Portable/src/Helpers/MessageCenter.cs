/*
 * Wires named messages on the shared MessagingService to commands on the injected view models and
 * helpers, forming a message-driven chain. start_verification loads version data, version_ok
 * checks for a token, and an active or refreshed token loads member data. auth_succeeded registers
 * the device and landed_on_tabs registers push notifications. Subscribe must run before any of
 * these messages does anything. Unsubscribe, together with the clearing at the top of Subscribe,
 * covers all twelve names that Subscribe registers. teardown_data fans out to each dependency's
 * Teardown.
 */
using System;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Settings;
using ZennoRel.Portable.ViewModels;

namespace ZennoRel.Portable.Helpers
{
	public class MessageCenter
	{
		private readonly IDataManagerHelper m_DataManagerHelper;
		private readonly IZennoRelUserPreferencesViewModel m_Pref;
		private readonly ILoginViewModel m_Login;
		private readonly IMemberViewModel m_Member;
		private readonly INotificationsViewModel m_Notifications;
		private readonly ISplashViewModel m_Splash;
		private readonly IVersionViewModel m_Version;
		private readonly IRegistrationViewModel m_Registration;
		private readonly IPushNotificationHelper m_PushNotificationHelper;
		private readonly ILoginTroubleViewModel m_LoginTroubleViewModel;

		/// <summary>
		/// Only stores references; nothing is subscribed until Subscribe is called.
		/// </summary>
		public MessageCenter(IDataManagerHelper dataManagerHelper, IZennoRelUserPreferencesViewModel pref, ILoginViewModel login, IMemberViewModel member,
			INotificationsViewModel notifications, ISplashViewModel splash, IVersionViewModel version, IRegistrationViewModel registration,
			IPushNotificationHelper pushNotificationHelper, ILoginTroubleViewModel loginTroubleViewModel)
		{
			m_DataManagerHelper = dataManagerHelper;
			m_Pref = pref;
			m_Login = login;
			m_Member = member;
			m_Notifications = notifications;
			m_Splash = splash;
			m_Version = version;
			m_Registration = registration;
			m_PushNotificationHelper = pushNotificationHelper;
			m_LoginTroubleViewModel = loginTroubleViewModel;
		}

		public void Subscribe()
		{
			// These three outlive Unsubscribe, so the handlers of an earlier Subscribe are dropped
			// first: after sleep and resume each message still runs once.
			MessagingService.Current.Unsubscribe("auth_succeeded");
			MessagingService.Current.Unsubscribe("token_refreshed_successfully");
			MessagingService.Current.Unsubscribe("landed_on_tabs");
			MessagingService.Current.Subscribe("teardown_data", Teardown);
			// Each handler ignores the messaging-service argument and executes its command with a
			// null parameter, except the two SignOut handlers.
			MessagingService.Current.Subscribe("start_verification", s => m_Version.LoadVersionData.Execute(null));
			MessagingService.Current.Subscribe("verfiy_that_token_is_still_active", s => m_Login.RefreshToken.Execute(null));
			MessagingService.Current.Subscribe("auth_succeeded", s => m_Registration.RegisterDeviceAtStartup.Execute(null));
			MessagingService.Current.Subscribe("version_ok", s => m_Splash.CheckForToken.Execute(null));
			MessagingService.Current.Subscribe("token_is_still_active", s => m_Member.LoadSignedInMemberData.Execute(null));
			MessagingService.Current.Subscribe("token_refreshed_successfully", s => m_Member.LoadSignedInMemberData.Execute(null));
			MessagingService.Current.Subscribe("member_has_accepted_terms", s => m_Member.MemberAcceptedTerms.Execute(null));
			// sign_out and auth_failed run the same SignOut command, passing true and false
			// respectively.
			MessagingService.Current.Subscribe("sign_out", s => m_Pref.SignOut.Execute(true));
			MessagingService.Current.Subscribe("unregister_push_notifications", s => m_PushNotificationHelper.UnRegisterPushNotifications());
			MessagingService.Current.Subscribe("landed_on_tabs", s => m_PushNotificationHelper.RegisterForPushNotifications());
			MessagingService.Current.Subscribe("auth_failed", s => m_Pref.SignOut.Execute(false));
		}

		/// <summary>
		/// Removes nine subscriptions; the other three stay registered until the next Subscribe
		/// clears them.
		/// </summary>
		public void Unsubscribe()
		{
			MessagingService.Current.Unsubscribe("teardown_data");
			MessagingService.Current.Unsubscribe("start_verification");
			MessagingService.Current.Unsubscribe("verfiy_that_token_is_still_active");
			MessagingService.Current.Unsubscribe("version_ok");
			MessagingService.Current.Unsubscribe("token_is_still_active");
			MessagingService.Current.Unsubscribe("member_has_accepted_terms");
			MessagingService.Current.Unsubscribe("sign_out");
			MessagingService.Current.Unsubscribe("auth_failed");
			MessagingService.Current.Unsubscribe("unregister_push_notifications");
		}
		/// <summary>
		/// Tears the dependencies down in this order. m_DataManagerHelper.Teardown is async void,
		/// so the later Teardown calls run while its table deletes may still be pending.
		/// </summary>
		private void Teardown(IMessagingService messagingService)
		{
			m_Registration.Teardown();
			m_DataManagerHelper.Teardown();
			m_Pref.Teardown();
			m_Login.Teardown();
			m_Member.Teardown();
			m_Notifications.Teardown();
			m_Splash.Teardown();
			m_Version.Teardown();
		}
	}
}
