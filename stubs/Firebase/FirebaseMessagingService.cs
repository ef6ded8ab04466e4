// Stand-in for Xamarin.Firebase.Messaging's FirebaseMessagingService: the app's subclass is the service
// Firebase starts to hand it a new push token. The device program creates the app's subclass and calls
// OnNewToken with DeviceHost.PushToken, as Firebase would after registering the install.
namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Android.App.Service
	{
		/// <summary>Called when Firebase issues a new token for this install.</summary>
		public virtual void OnNewToken(string token)
		{
		}
	}
}
