using System;
using MobileApps.Core.Identity;
using MvvmHelpers;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ZennoRel.Portable.Interfaces;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Helpers
{
    /// <summary>
    /// The app's settings over Plugin.Settings, so they survive a restart. The environment's
    /// addresses are loaded from IEnvironmentConfigurations when the instance is built and are
    /// held in memory only, so Clear() wipes every stored key but leaves the environment in place.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Settings : ObservableObject, ISettingsViewModel
    {
        const string AndroidPNSTokenKey = "android_pns_token";
        const string AppVersionKey = "app_version";
        const string AzureRegistrationIdKey = "azure_registration_id";
        const string CountryCodeKey = "country_code";
        const string CultureCodeKey = "culture_code";
        const string CurrentTokenKey = "current_token";
        const string DeviceIdKey = "device_id";
        const string FirstLoginKey = "first_login";
        const string IsLoggedInKey = "is_logged_in";
        const string IsShadowingKey = "is_shadowing";
        const string LastBackgroundedTimeKey = "last_backgrounded_time";
        const string MemberIdKey = "member_id";
        const string ModelNameKey = "model_name";
        const string NotificationHubConnStringKey = "notification_hub_conn_string";
        const string OSVersionKey = "os_version";
        const string RetirementUrlKey = "retirement_url";
        const string UpgradeUrlKey = "upgrade_url";

        /// <summary>
        /// The fixed ids of the Double PIB and Team Builders Club categories, the same in every
        /// environment the app is built for.
        /// </summary>
        const int DoublePibCategory = 7;
        const int TeamBuildersClubCategory = 8;

        readonly IEnvironmentConfigurations m_Configurations;

        string m_CurrentAzureHubUrl;
        string m_CurrentBaseUrl;
        string m_CurrentEnvironment;
        string m_CurrentIdentityServerUrl;
        IdentityToken m_CurrentToken;
        bool m_IsConnected = true;

        public Settings(IEnvironmentConfigurations configurations)
        {
            m_Configurations = configurations;

            // Nothing else loads the environment, and HttpHelper needs the base URL when it is
            // built.
            LoadEnvironmentSettings();
        }

        static ISettings AppSettings => CrossSettings.Current;

        #region ISettingsViewModel

        public string AndroidPNSToken
        {
            get => AppSettings.GetValueOrDefault<string>(AndroidPNSTokenKey);
            set => SetValue(AndroidPNSTokenKey, value);
        }

        public string AppVersion
        {
            get => AppSettings.GetValueOrDefault<string>(AppVersionKey);
            set => SetValue(AppVersionKey, value);
        }

        public string AzureRegistrationId
        {
            get => AppSettings.GetValueOrDefault<string>(AzureRegistrationIdKey);
            set => SetValue(AzureRegistrationIdKey, value);
        }

        /// <summary>
        /// Empty rather than null before sign-in, since the country rules read its length.
        /// </summary>
        public string CountryCode
        {
            get => AppSettings.GetValueOrDefault(CountryCodeKey, string.Empty);
            set => SetValue(CountryCodeKey, value);
        }

        public string CultureCode
        {
            get => AppSettings.GetValueOrDefault<string>(CultureCodeKey);
            set => SetValue(CultureCodeKey, value);
        }

        public string CurrentAzureHubUrl => m_CurrentAzureHubUrl;

        public string CurrentBaseUrl
        {
            get => m_CurrentBaseUrl;
            set => SetProperty(ref m_CurrentBaseUrl, value);
        }

        public string CurrentEnvironment
        {
            get => m_CurrentEnvironment;
            set => SetProperty(ref m_CurrentEnvironment, value);
        }

        public string CurrentIdentityServerUrl => m_CurrentIdentityServerUrl;

        /// <summary>
        /// Kept as JSON, so a token saved before a restart is read back on the next launch. Setting
        /// it raises the change that makes HttpHelper send the new bearer token.
        /// </summary>
        public IdentityToken CurrentToken
        {
            get
            {
                if (m_CurrentToken != null)
                    return m_CurrentToken;

                var json = AppSettings.GetValueOrDefault<string>(CurrentTokenKey);
                return m_CurrentToken = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<IdentityToken>(json);
            }
            set
            {
                m_CurrentToken = value;
                SetValue(CurrentTokenKey, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public Guid DeviceId
        {
            get => AppSettings.GetValueOrDefault(DeviceIdKey, Guid.Empty);
            set => SetValue(DeviceIdKey, value);
        }

        public int DoublePibCategoryId => DoublePibCategory;

        /// <summary>
        /// True on a fresh install and after every sign-out; false once a sign-in went through.
        /// </summary>
        public bool FirstLogin
        {
            get => AppSettings.GetValueOrDefault(FirstLoginKey, true);
            set => SetValue(FirstLoginKey, value);
        }

        /// <summary>
        /// The connection state the app last saw; not stored.
        /// </summary>
        public bool IsConnected
        {
            get => m_IsConnected;
            set => SetProperty(ref m_IsConnected, value);
        }

        public bool IsLoggedIn
        {
            get => AppSettings.GetValueOrDefault(IsLoggedInKey, false);
            set => SetValue(IsLoggedInKey, value);
        }

        public bool IsShadowing
        {
            get => AppSettings.GetValueOrDefault(IsShadowingKey, false);
            set => SetValue(IsShadowingKey, value);
        }

        public DateTime LastBackgroundedTime
        {
            get => AppSettings.GetValueOrDefault(LastBackgroundedTimeKey, DateTime.MinValue);
            set => SetValue(LastBackgroundedTimeKey, value);
        }

        /// <summary>
        /// -1 means no member has signed in.
        /// </summary>
        public long MemberId
        {
            get => AppSettings.GetValueOrDefault(MemberIdKey, -1L);
            set => SetValue(MemberIdKey, value);
        }

        public string ModelName
        {
            get => AppSettings.GetValueOrDefault<string>(ModelNameKey);
            set => SetValue(ModelNameKey, value);
        }

        public string NotificationHubConnString
        {
            get => AppSettings.GetValueOrDefault<string>(NotificationHubConnStringKey);
            set => SetValue(NotificationHubConnStringKey, value);
        }

        public string OSVersion
        {
            get => AppSettings.GetValueOrDefault<string>(OSVersionKey);
            set => SetValue(OSVersionKey, value);
        }

        public string RetirementUrl
        {
            get => AppSettings.GetValueOrDefault<string>(RetirementUrlKey);
            set => SetValue(RetirementUrlKey, value);
        }

        public int TeamBuildersClubCategoryId => TeamBuildersClubCategory;

        public string UpgradeUrl
        {
            get => AppSettings.GetValueOrDefault<string>(UpgradeUrlKey);
            set => SetValue(UpgradeUrlKey, value);
        }

        /// <summary>
        /// Forgets the signed-in member: id, country, culture, token, sign-in and shadowing state.
        /// Device-level values such as the device id and push registration stay.
        /// </summary>
        public void ClearUser()
        {
            AppSettings.Remove(MemberIdKey);
            AppSettings.Remove(CountryCodeKey);
            AppSettings.Remove(CultureCodeKey);
            AppSettings.Remove(IsLoggedInKey);
            AppSettings.Remove(IsShadowingKey);
            CurrentToken = null;
        }

        public void LoadEnvironmentSettings()
        {
            // EndpointConfig may build a new instance on every read, so it is read once.
            var endpoint = m_Configurations.EndpointConfig;

            CurrentBaseUrl = endpoint.CurrentBaseUrl;
            CurrentEnvironment = endpoint.CurrentEnvironment;
            m_CurrentIdentityServerUrl = endpoint.CurrentIdentityServerUrl;
            m_CurrentAzureHubUrl = m_Configurations.AzureHubUrl;
        }

        public void SaveToken(IdentityToken token)
        {
            CurrentToken = token;
        }

        #endregion

        #region ISettings

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            return AppSettings.AddOrUpdateValue(key, value, fileName);
        }

        /// <summary>
        /// Wipes every stored key, the token included; the environment is held in memory and stays.
        /// </summary>
        public void Clear(string fileName = null)
        {
            AppSettings.Clear(fileName);
            m_CurrentToken = null;
            OnPropertyChanged(nameof(CurrentToken));
        }

        public bool Contains(string key, string fileName = null)
        {
            return AppSettings.Contains(key, fileName);
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T), string fileName = null)
        {
            return AppSettings.GetValueOrDefault(key, defaultValue, fileName);
        }

        public void Remove(string key, string fileName = null)
        {
            AppSettings.Remove(key, fileName);
        }

        #endregion

        /// <summary>
        /// Stores the value and raises PropertyChanged under the calling property's name.
        /// </summary>
        void SetValue<T>(string key, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            AppSettings.AddOrUpdateValue(key, value);
            OnPropertyChanged(propertyName);
        }
    }
}
