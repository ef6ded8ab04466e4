/*
 * Exposes whether notifications are allowed, plus commands to register the device at startup or
 * after Gcm or Apple, and to unregister it.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IRegistrationViewModel : IViewModelBase
    {
        bool AreNotificationsAllowed { get; }
        ICommand RegisterDeviceAfterGcmOrApple { get; }
        ICommand RegisterDeviceAtStartup { get; }
        ICommand UnregisterDevice { get; }
    }
}
