/*
 * Terms screen commands: accept the terms, sign out, and open the terms of use or the privacy and
 * cookie policy.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface ITermsViewModel : IViewModelBase
    {
        ICommand AcceptTerms { get; }
        ICommand SignOut { get; }
        ICommand TermsOfUse { get; set; }
        ICommand PrivacyAndCookiePolicy { get; set; }
    }
}
