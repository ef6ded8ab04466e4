/*
 * Error and offline screen view model: commands to retry through the splash screen or return to
 * login, message texts, version and build number, and layout values for the retry button's
 * alignment, grid column and column span.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IErrorOfflineViewModel : IViewModelBase
    {
        ICommand NavigateToLogin { get; }
        ICommand NavigateToSplash { get; }
        string OfflineMessage { get; }
        string Reload { get; }
        LayoutOptions RetryButtonOptions { get; }
        int RetryColumn { get; }
        int RetryColumnSpan { get; }
        string ReturnToSignin { get; }
        bool ShowReturnToLogin { get; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
