// Stand-in for MobileApps.Core.Helpers.MessagingUtils (the maker's shared library): alerts sent as
// the FormsToolkit "message" that the app shows as a dialog.
using System;
using FormsToolkit;

namespace MobileApps.Core.Helpers
{
	public static class MessagingUtils
	{
		const string AlertMessage = "message";
		const string Ok = "OK";

		public static void SendAlert(string title, string message)
		{
			SendAlertWithAction(title, message, null);
		}

		/// <summary>The action runs after the alert is dismissed.</summary>
		public static void SendAlertWithAction(string title, string message, Action onCompleted)
		{
			MessagingService.Current.SendMessage(AlertMessage, new MessagingServiceAlert
			{
				Title = title,
				Message = message,
				Cancel = Ok,
				OnCompleted = onCompleted
			});
		}

		/// <summary>
		/// Tells the user the server could not be reached. The library has no access to the app's
		/// localised strings, so the text is its own.
		/// </summary>
		public static void SendOfflineMessage()
		{
			SendAlert("Offline", "The server can't be reached. Check your connection and try again.");
		}
	}
}
