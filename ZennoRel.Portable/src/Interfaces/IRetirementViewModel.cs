/*
 * Retirement screen contract: commands to open the retirement info link and return to login, plus
 * blurb, link, version and build text.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IRetirementViewModel : IViewModelBase
    {
        ICommand OpenRetirementInfoUrl { get; }
        ICommand ReturnToLoginPage { get; set; }
        string RetirementBlurb { get; }
        string RetirementDetailsLink { get; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
