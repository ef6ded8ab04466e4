/*
 * Runs the startup version check. Init supplies the OS type, which is used both in the request and
 * to match breaking versions; without it the enum's default value is used. When the saved version
 * differs from the running one, settings are cleared and the local database is dropped and
 * recreated. The server's version list then leads to exactly one message: the error page,
 * retirement, upgrade or "version_ok". The running version is saved afterwards whatever the
 * outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileApps.Core.Extensions;
using MobileApps.Core.Interfaces;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Enums;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Versioning;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class VersionViewModel : ViewModelBase, IVersionViewModel
    {
        /// <summary>
        /// Settings key that holds the app version seen on the previous run.
        /// </summary>
        private const string PreviousVersion = "previousVersion";
        /// <summary>
        /// A breaking version with this number, after trimming, means retirement instead of
        /// upgrade.
        /// </summary>
        private const string RetirementVersion = "999.99";

        private readonly IDeviceInformation m_DeviceInformation;
        private readonly IHttpHelper m_HttpHelper;
        private readonly IDataManagerHelper m_ManagerHelper;

        private ICommand m_LoadVersionData;

        private OsType m_OsType;

        public VersionViewModel(ISettingsViewModel settings, IErrorHandler errorHandler, IHttpHelper httpHelper,
            IDeviceInformation deviceInformation, IDataManagerHelper managerHelper) : base(settings, errorHandler)
        {
            m_DeviceInformation = deviceInformation;
            m_ManagerHelper = managerHelper;
            m_HttpHelper = httpHelper;
        }

        public ICommand LoadVersionData => m_LoadVersionData ?? (m_LoadVersionData = new Xamarin.Forms.Command(async () => await LoadVersionDataAsync()));

        public void Init(OsType osType)
        {
            m_OsType = osType;
        }

        private async Task LoadVersionDataAsync()
        {
            try
            {
                var previousVersion = Settings.GetValueOrDefault<string>(PreviousVersion);
                var currentVersion = m_DeviceInformation.AppVersionName;

                // No reset happens when no version is saved yet. Saved "1.2" with running "1.3"
                // triggers the reset, while a saved "1.3" does not.
                if (!previousVersion.IsBlank() && previousVersion != currentVersion)
                {
                    Settings.Clear();
                    // Tables are created only if the drop succeeded. A false from either step
                    // throws, and the catch below turns that into the error page.
                    var success = await m_ManagerHelper.DropDatabaseAsync();
                    if (success)
                        success = await m_ManagerHelper.CreateTablesAsync();

                    if (!success)
                    {
                        throw new InvalidDataException("Unable to reset the database!");           
                    }
                }
                // The OS goes in as its enum name, and the current version string is inserted as
                // it is.
                var versions = await m_HttpHelper.GetAsync<System.Collections.Generic.List<FidoVersion>>($"Version/GetVersion?os={m_OsType.ToString()}&currentVersion={currentVersion}", nameof(LoadVersionDataAsync));
                // A null response is treated as being offline.
                if (versions.IsNull())
                {
                    MessagingService.Current.SendMessage("navigate_to_error_page", Strings.offline_message);
                }
                else if (versions.Any() && versions.Any(x => x.IsBreaking && x.OperatingSystem == m_OsType))
                {
                    // If several breaking versions match this OS, the first one in the list wins.
                    var breakingVersion = versions.First(x => x.IsBreaking && x.OperatingSystem == m_OsType);
                    if(breakingVersion.VersionNumber.Trim() == RetirementVersion)
                        Settings.RetirementUrl = breakingVersion.Url;
                    else
                        Settings.UpgradeUrl = breakingVersion.Url;

                    // The same trimmed comparison picks the message, so it always matches the URL
                    // stored just above.
                    MessagingService.Current.SendMessage(breakingVersion.VersionNumber.Trim() == RetirementVersion ? "navigate_app_retirement" : "navigate_upgrade");
                }
                else
                {
                    MessagingService.Current.SendMessage("version_ok");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed database reset, ends on the error page with the
                // offline text.
                ErrorHandler.LogException(ex);
                MessagingService.Current.SendMessage("navigate_to_error_page", Strings.offline_message);
            }
            finally
            {
                // Runs after a failed reset too. The next launch then sees a matching saved
                // version and does not reset again.
                SaveVersion();
            }
        }

        private void SaveVersion()
        {
            // With no version name available, the previously saved value is kept.
            if (string.IsNullOrWhiteSpace(m_DeviceInformation?.AppVersionName))
                return;

            Settings.AddOrUpdateValue(PreviousVersion, m_DeviceInformation.AppVersionName);
        }
    }
}
