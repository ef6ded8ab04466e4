/*
 * Login trouble screen view model: commands for customer care, a forgotten Belsator username or
 * password, and returning to login, all with setters, plus version and build number.
 */
using Xamarin.Forms.Internals;
using System.Windows.Input;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface ILoginTroubleViewModel : IViewModelBase
    {
        ICommand ContactCustomerCare { get; set; }
        ICommand ForgotBelsatorUsername { get; set; }
        ICommand ForgotPassword { get; set; }
        ICommand ReturnToLoginPage { get; set; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
