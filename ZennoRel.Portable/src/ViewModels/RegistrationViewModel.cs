/*
 * Keeps one device registration stored through the data manager and posts it to the server's
 * register endpoint. This happens at startup, after a push token arrives, or when notifications
 * are turned off. Each registration call reloads the stored record, deletes it if it belongs to
 * another member, makes sure a device GUID exists, then builds a new registration, saves it and
 * posts it. Teardown posts the current registration to the unregister endpoint while an access
 * token is present. Failures are logged and turned into an error-page message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Device;
using ZennoRel.Portable.Enums;
using ZennoRel.Portable.Interfaces;
using MobileApps.Core.Enums;
using MobileApps.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
	[Preserve ( AllMembers = true)]
    public class RegistrationViewModel : ViewModelBase, IRegistrationViewModel
    {
        #region Fields

        readonly IDataManager m_DataManager;
        readonly IDeviceInformation m_DeviceInfo;
        readonly IHttpHelper m_HttpHelper;
        DeviceRegistration m_DeviceRegistration;
        int m_RegisterCallCount;
        ICommand m_RegisterDeviceAfterGcmOrApple;
        ICommand m_RegisterDeviceAtStartup;

        ICommand m_UnregisterDevice;

        #endregion

        #region Constructors

        public RegistrationViewModel ( ISettingsViewModel settings
                                     , IErrorHandler errorHandler
                                     , IDeviceInformation deviceInfo
                                     , IHttpHelper httpHelper
                                     , IDataManager dataManager )
            : base ( settings , errorHandler )
        {
            m_DeviceInfo = deviceInfo;
            m_HttpHelper = httpHelper;
            m_DataManager = dataManager;

            // Init is async void, so the constructor returns before the stored registration is
            // loaded. Until then AreNotificationsAllowed reads false.
            Init ( );
        }

        #endregion

        #region Properties

        /// <summary>
        /// False when no registration is loaded.
        /// </summary>
        public bool AreNotificationsAllowed => m_DeviceRegistration?.AreNotificationsAllowed ?? false;

        public ICommand RegisterDeviceAfterGcmOrApple
        {
            get
            {
                return m_RegisterDeviceAfterGcmOrApple
                      ?? ( m_RegisterDeviceAfterGcmOrApple = new Command < string > ( async s => await RegisterDeviceAfterGcmOrAppleAsync ( s ) ) );
            }
        }

        public ICommand RegisterDeviceAtStartup
        {
            get
            {
                return m_RegisterDeviceAtStartup
                      ?? ( m_RegisterDeviceAtStartup = new Command ( async () => await RegisterDeviceAtStartupAsync ( ) ) );
            }
        }

        public ICommand UnregisterDevice
        {
            get
            {
                return m_UnregisterDevice
                      ?? ( m_UnregisterDevice = new Command ( async () => await UnregisterDeviceAsync ( ) ) );
            }
        }

        #endregion

        #region 1. Public Methods

        /// <summary>
        /// Async void, so callers do not wait for the unregister post. The unregister call is
        /// skipped without an access token. The field is cleared only when no exception occurs.
        /// </summary>
        public override async void Teardown ( )
        {
            base.Teardown ( );

            try
            {
                if ( m_DeviceRegistration != null && !string.IsNullOrWhiteSpace ( Settings?.CurrentToken?.AccessToken ) )
                    await m_HttpHelper.PostAsync ( m_DeviceRegistration , "Member/Unregister" , "Teardown" , true );

                m_DeviceRegistration = null;
            }
            catch ( Exception ex )
            {
                ErrorHandler.LogException ( ex );
            }
        }

        #endregion

        #region 2. Internal Methods

        /// <summary>
        /// Reads the device id, member id and push registration id from Settings, so those must be
        /// set first. Returns the save result, or false after logging an exception.
        /// </summary>
        async Task<bool> CreateRegistration ( bool areNotificationsAllowed )
        {
            try
            {
                m_DeviceRegistration = new DeviceRegistration
                {
                    DeviceId = Settings.DeviceId ,
                    MemberId = Settings.MemberId ,
                    OS = GetOsType ( ) ,
                    OSVersion = m_DeviceInfo.OperatingSystem ,
                    ModelName = m_DeviceInfo.Model ,
                    AppVersion = m_DeviceInfo.AppVersionName ,
                    PlatformRegistrationId = Settings.AzureRegistrationId,
                    AreNotificationsAllowed = areNotificationsAllowed
                };

                return await m_DataManager.AddOrUpdateItemAsync<DeviceRegistration>(m_DeviceRegistration);                
            }
            catch ( Exception e )
            {
                ErrorHandler.LogException ( e );
                return false;
            }
        }

        /// <summary>
        /// Any operating system other than Android and iOS maps to Unknown.
        /// </summary>
        OsType GetOsType ( )
        {
            switch ( m_DeviceInfo.OS )
            {
                case OperatingSystemType.Android:
                    return OsType.Android;

                case OperatingSystemType.iOS:
                    return OsType.Ios;
            }

            return OsType.Unknown;
        }

        async void Init ( )
        {
            m_DeviceRegistration = ( await m_DataManager.GetItemsAsync < DeviceRegistration > ( ) ).FirstOrDefault ( );
        }

        #endregion

        #region 3. Commands

        public async Task RegisterDeviceAfterGcmOrAppleAsync ( string pushServiceToken )
        {
            // Stored before registering because CreateRegistration copies it into
            // PlatformRegistrationId. No navigation follows.
            Settings.AzureRegistrationId = pushServiceToken;
            await RegisterWithServerAsync ( false );
        }

        async Task RegisterDeviceAtStartupAsync ( )
        {
            await RegisterWithServerAsync ( true );
        }

        async Task RegisterWithServerAsync ( bool sendNavigationMessage , bool areNotificationsAllowed = true )
        {
            try
            {
                // Counts calls to this method. It is incremented even if the call later fails.
                m_RegisterCallCount++;
                m_DeviceRegistration = ( await m_DataManager.GetItemsAsync < DeviceRegistration > ( ) ).FirstOrDefault ( );

                // A stored record for a different member is deleted, so records of earlier
                // sign-ins do not remain.
                if ( m_DeviceRegistration != null && m_DeviceRegistration.MemberId != Settings.MemberId )
                {
                    await m_DataManager.DeleteItemAsync ( m_DeviceRegistration );
                    m_DeviceRegistration = null;
                }

                // The device's own id wins when it parses as a GUID, otherwise the saved id is
                // kept. If both give Guid.Empty, a new GUID is generated and stored.
                if ( !Guid.TryParse ( m_DeviceInfo.DeviceId , out Guid deviceId ) ) deviceId = Settings.DeviceId;
                Settings.DeviceId = deviceId;

                if ( Settings.DeviceId == Guid.Empty ) deviceId = Settings.DeviceId = m_DeviceInfo.GenerateDeviceGuid;

                // Always builds a new registration, with notifications allowed unless the caller
                // unregisters. The post below sends this new object, even when the local save
                // failed.
                await CreateRegistration ( areNotificationsAllowed );

                await m_HttpHelper.PostAsync ( m_DeviceRegistration , "Member/Register" , "RegisterWithServerAsync" , true );

                if ( sendNavigationMessage )
                {
                    // Only the startup path asks for the splash screen. The same message is not
                    // sent after a failure, which goes to the error page instead.
                    MessagingService.Current.SendMessage ( "navigate_splash" );
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.LogException ( ex );

                MessagingService.Current.SendMessage ( "navigate_to_error_page" , Strings.server_error );
            }
        }

        async Task UnregisterDeviceAsync ( )
        {
            // The registration is built anew with notifications not allowed, so none needs to be
            // loaded first.
            await RegisterWithServerAsync ( false , false );
        }

        #endregion
    }
}
