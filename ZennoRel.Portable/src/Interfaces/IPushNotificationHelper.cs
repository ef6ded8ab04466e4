/*
 * Declares calls to register and unregister the device for push notifications.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IPushNotificationHelper
    {
        void RegisterForPushNotifications();
        void UnRegisterPushNotifications();
    }
}
