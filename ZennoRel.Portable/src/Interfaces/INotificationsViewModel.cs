/*
 * Notifications view model: three notification collections, for the notifications tab, the profile
 * screen and a downline member, plus top-level and subcategory filter collections. Commands select
 * or clear all filters, pick a filter, reload categories or the main profile, load and delete
 * notifications, open a member profile, and show menus. ObservableRangeCollection can add items in
 * bulk with a single change notification.
 */
using System.Windows.Input;
using ZennoRel.Portable.ViewModels;
using ZennoRel.Portable.Settings;
using MvvmHelpers;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface INotificationsViewModel : IViewModelBase
    {
        string ClearAll { get; }
        ICommand ClearAllFilters { get; }
        ICommand DeleteNotification { get; }
        ICommand FilterSelected { get; }
        ICommand LoadNotifications { get; }
        ICommand MoveToMemberProfile { get; }
        string NotificationsFilters { get; }
        ObservableRangeCollection<SingleNotificationViewModel> NotificationsForDownlineMember { get; }
        ObservableRangeCollection<SingleNotificationViewModel> NotificationsForNotificationsTab { get; }
        ObservableRangeCollection<SingleNotificationViewModel> NotificationsForProfileScreen { get; }
        ICommand ReloadCategories { get; }
        ICommand ReloadMainProfile { get; }
        string SelectAll { get; }
        ICommand SelectAllFilters { get; }
        ICommand ShowFilterMenu { get; }
        ICommand ShowMenu { get; }
        ICommand ShowPersonalMenu { get; }
        ObservableRangeCollection<FilterDisplayViewModel> SubcategoryFilters { get; }
        ObservableRangeCollection<FilterDisplayViewModel> TopLevelFilters { get; }
    }
}
