/*
 * Extends the settings plugin's ISettings with typed app state and raises PropertyChanged so that
 * bound views see changes. The state covers the environment, base, identity server and Azure hub
 * URLs; the identity token; device, member and culture values; login, shadowing and connection
 * flags; and push notification hub details.
 */
using MobileApps.Core.Identity;
using Plugin.Settings.Abstractions;
using System;
using System.ComponentModel;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface ISettingsViewModel : ISettings
    {
        event PropertyChangedEventHandler PropertyChanged;

        string AppVersion { get; set; }
        string AzureRegistrationId { get; set; }
        string CountryCode { get; set; }
        string CultureCode { get; set; }
        /// <summary>
        /// CurrentAzureHubUrl and CurrentIdentityServerUrl are read-only through this interface, so
        /// a caller holding only ISettingsViewModel cannot assign them.
        /// </summary>
        string CurrentAzureHubUrl { get; }
        string CurrentBaseUrl { get; set; }
        string CurrentEnvironment { get; set; }
        string CurrentIdentityServerUrl { get; }
        IdentityToken CurrentToken { get; set; }
        Guid DeviceId { get; set; }
        /// <summary>
        /// DoublePibCategoryId and TeamBuildersClubCategoryId are get-only integers, so callers can
        /// read them but not change them here.
        /// </summary>
        int DoublePibCategoryId { get; }
        bool FirstLogin { get; set; }
        bool IsConnected { get; set; }
        bool IsLoggedIn { get; set; }
        bool IsShadowing { get; set; }
        DateTime LastBackgroundedTime { get; set; }
        long MemberId { get; set; }
        string ModelName { get; set; }
        string NotificationHubConnString { get; set; }
        string OSVersion { get; set; }
        int TeamBuildersClubCategoryId { get; }
        string UpgradeUrl { get; set; }
        string RetirementUrl { get; set; }
        string AndroidPNSToken { get; set; }

        void ClearUser();
        void LoadEnvironmentSettings();
        void SaveToken( IdentityToken token );
    }
}
