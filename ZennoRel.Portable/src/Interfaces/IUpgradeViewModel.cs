/*
 * Upgrade screen contract: commands to open the update link and return to login, plus blurb,
 * version and build number text.
 */
using MobileApps.Core.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IUpgradeViewModel : IViewModelBase
    {
        ICommand OpenUpdateUrl { get; }
        ICommand ReturnToLoginPage { get; set; }
        string UpdateBlurb { get; }
        string Version { get; }
        string BuildNumber { get; }
    }
}
