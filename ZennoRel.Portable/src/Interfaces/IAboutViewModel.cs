/*
 * About screen view model: support contact commands and texts, plus the version and build number
 * for display.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IAboutViewModel : IViewModelBase
    {
        ICommand ContactSupport { get; }
        string ContactUs { get; }
        string EmailSupport { get; }
        ICommand SendEmail { get; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
