/*
 * Members shared by the view models: change notification, busy and load-more flags, title,
 * subtitle, icon, a loading message, a command to open preferences, and Teardown. The Preserve
 * attribute keeps the linker from removing members that are reached only through binding or
 * reflection.
 */
using MobileApps.Core.Interfaces;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IViewModelBase
    {
        event PropertyChangedEventHandler PropertyChanged;

        bool CanLoadMore { get; set; }

        string Icon { get; set; }

        bool IsBusy { get; set; }

        bool IsNotBusy { get; set; }

        string LoadingMessage { get; set; }

        ICommand NavigateToPreferences { get; }

        string Subtitle { get; set; }

        string Title { get; set; }

        void Teardown();
    }
}
