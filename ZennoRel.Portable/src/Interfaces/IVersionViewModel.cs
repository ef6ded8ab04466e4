/*
 * Declares Init, which takes an OsType, and a LoadVersionData command; the interface itself fixes
 * no order in which callers must use them.
 */
using ZennoRel.Portable.Enums;
using MobileApps.Core.Interfaces;
using Newtonsoft.Json;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IVersionViewModel : IViewModelBase
    {
        ICommand LoadVersionData { get; }

        void Init(OsType osType);
    }
}
