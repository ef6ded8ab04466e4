using Android.App;
using Firebase.Messaging;
using Xamarin.Forms.Internals;

using Application = Xamarin.Forms.Application;

namespace ZennoRel.Droid.Helpers
{
    /// <summary>
    /// Firebase hands each new push token to this service. It is kept as the "PNSToken"
    /// application property, where AndroidPushNotificationHelper reads it, and saved so it
    /// outlives the process: Firebase hands a token only when it changes.
    /// </summary>
    [Preserve(AllMembers = true)]
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AndroidFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            // Firebase calls this off the main thread; the properties belong to the main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                var app = Application.Current;
                app.Properties["PNSToken"] = token;
                await app.SavePropertiesAsync();
            });
        }
    }
}
