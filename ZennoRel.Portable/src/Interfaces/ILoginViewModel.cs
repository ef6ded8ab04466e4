/*
 * Login screen view model: UserName and Password can be set, and there are commands to log in,
 * refresh a token, recover a password and toggle the password view. It also exposes display
 * properties for the password field, placeholders, a message, version, build number and
 * environment text.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface ILoginViewModel : IViewModelBase
    {
        ICommand ForgotPassword { get; }
        ICommand Login { get; }
        string Message { get; set; }
        string Password { get; set; }
        bool PasswordEntryIsPassword { get; }
        string PasswordIconSource { get; }
        string PasswordPlaceholder { get; }
        ICommand RefreshToken { get; }
        ICommand TogglePasswordView { get; }
        string UserName { get; set; }
        string UserNameId { get; }
        string UsernamePlaceholder { get; }
        string Version { get; }
        string BuildNumber { get; }
        string Environment { get; }
    }
}
