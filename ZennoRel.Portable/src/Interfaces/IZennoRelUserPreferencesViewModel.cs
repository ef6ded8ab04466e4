/*
 * Settings screen view model: member preferences as FidoMemberSetting collections, a cache
 * duration, header and option texts, and commands to open the about, help, terms and privacy pages
 * and to sign out. Profile images are handled through a MediaFile, an image path, a change command
 * and two flags, one for the profile page and one for the settings page, that callers can set.
 * OnOptionSelected takes an option's description text, not an id.
 */
using ZennoRel.Portable.Settings;
using MvvmHelpers;
using Plugin.Media.Abstractions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IZennoRelUserPreferencesViewModel : IViewModelBase
    {
        string AboutOptionText { get; }
        TimeSpan CacheDuration { get; }
        string ChangeProfile { get; }
        ICommand ChangeProfileImageCommand { get; }
        ICommand LoadSettings { get; }
        MediaFile MediaFile { get; set; }
        string MemberImagePath { get; set; }
        ObservableRangeCollection<FidoMemberSetting> MemberPreferences { get; }
        ICommand NavigateToAbout { get; }
        ICommand NavigateToHelp { get; }
        ICommand NavigateToTerms { get; }
        ICommand NavigateToPrivacyPolicy { get; }
        string NotificationSettingsHeader { get; }
        ICommand OptionSelected { get; }
        string Picture { get; }
        ObservableRangeCollection<FidoMemberSetting> PreferencesForSelection { get; }
        bool ProfilePageNeedsToUpdateImage { get; set; }
        string ProfileSettingsHeader { get; }
        bool SettingsPageNeedsToUpdateImage { get; set; }
        Style SettingSubTitleStyle { get; }
        ICommand SignOut { get; }
        string SignOutOptionText { get; }
        string SocialSettingsHeader { get; }
        string PrivacyAndCookiesPolicyText { get; }
        void OnOptionSelected(string optionDescription);
    }
}
