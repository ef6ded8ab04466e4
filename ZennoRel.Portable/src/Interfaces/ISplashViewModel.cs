/*
 * Splash screen contract: a command that checks for a token, plus version and build number
 * strings.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface ISplashViewModel : IViewModelBase
    {
        ICommand CheckForToken { get; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
