/*
 * Drives sign-in and token refresh against an OAuth identity server. A fresh login uses the
 * resource-owner password grant, and the refresh-token grant runs when the stored token is near
 * expiry. Both paths end in HandleTokenResponse, which checks device permissions, decodes the JWT
 * access token, stores member, culture and token in Settings, asks the API whether the member is
 * authorized, and broadcasts the outcome as MessagingService messages that other code turns into
 * navigation. Settings is the shared state, while IsBusy and Message feed the view.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Localization;
using Newtonsoft.Json;
using Polly;
using Polly.Timeout;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Identity;
using MobileApps.Core.Interfaces;
using Thinktecture.IdentityModel.Client;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ZennoRel.Portable.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class LoginViewModel : ViewModelBase, ILoginViewModel
    {
        private const string IdentityServerClientId = "YOUR_CLIENT_ID";
        private const string IdentityServerClientPassword = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// offline_access is the standard OAuth scope for obtaining a refresh token, which
        /// RefreshTokenAsync relies on.
        /// </summary>
        private const string RequestedScope = "api_access offline_access";
        private readonly IDeviceInformation m_DeviceInformation;
        private readonly IHttpHelper m_HttpHelper;
        private readonly INativeHandler m_NativeHandler;
        private readonly IPermissionsHelper m_PermissionsHelper;
        private ICommand m_ForgotPassword;
        /// <summary>
        /// Guards TogglePasswordViewAsync against a second toggle starting while one is in
        /// progress.
        /// </summary>
        private bool m_IsToggling;
        private ICommand m_Login;
        private string m_Message;
        private bool m_PasswordEntryIsPassword;
        private string m_PasswordIconSource;
        private ICommand m_RefreshToken;
        private ICommand m_TogglePasswordView;

        public LoginViewModel(INativeHandler handler, IPermissionsHelper permissionsHelper, IHttpHelper httpHelper,
            ISettingsViewModel settings, IErrorHandler errorHandler, IDeviceInformation deviceInformation)
            : base(settings, errorHandler)
        {
            m_HttpHelper = httpHelper;
            m_NativeHandler = handler;
            m_PermissionsHelper = permissionsHelper;
            LoadingMessage = Strings.signing_in;
            // The entry starts masked. Going through the setter also sets PasswordIconSource, so
            // the icon starts with a value.
            PasswordEntryIsPassword = true;
            UserNameId = "TestTestTestYOTest";
            m_DeviceInformation = deviceInformation;
        }

        public ICommand ForgotPassword => m_ForgotPassword ?? (m_ForgotPassword = new Command(NavigateToLoginTrouble));

        public ICommand Login => m_Login ?? (m_Login = new Command(async () => await LoginAsync()));

        public string Message
        {
            get => m_Message;
            set
            {
                m_Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string Password { get; set; }

        public bool PasswordEntryIsPassword
        {
            get => m_PasswordEntryIsPassword;
            private set
            {
                m_PasswordEntryIsPassword = value;
                // The icon names the action a tap performs: masked text shows show_password, and
                // visible text shows hide_password.
                PasswordIconSource = value ? "show_password" : "hide_password";
                OnPropertyChanged(nameof(PasswordEntryIsPassword));
            }
        }

        public string PasswordIconSource
        {
            get => m_PasswordIconSource;
            private set
            {
                m_PasswordIconSource = value;
                OnPropertyChanged(nameof(PasswordIconSource));
            }
        }

        public string PasswordPlaceholder => Strings.password;

        public ICommand RefreshToken => m_RefreshToken ?? (m_RefreshToken = new Command(async () => await RefreshTokenAsync()));

        public ICommand TogglePasswordView => m_TogglePasswordView ?? (m_TogglePasswordView = new Command(async () => await TogglePasswordViewAsync()));

        public string UserName { get; set; }

        public string UserNameId { get; }

        public string UsernamePlaceholder => Strings.username_or_memberId;

        public string Version => Strings.version + " " + m_DeviceInformation.AppVersionName;

        public string BuildNumber => Strings.buildnumber + " " + m_DeviceInformation.AppVersionCode;

        public string Environment => Settings.CurrentEnvironment;

        /// <summary>
        /// Base teardown runs first, then FirstLogin is set so the next sign-in counts as a first
        /// login again.
        /// </summary>
        public override void Teardown()
        {
            base.Teardown();
            Settings.FirstLogin = true;
        }

        private async Task<bool> AuthorizeUser()
        {
            try
            {
                // Any exception, including a network failure, is logged, sends the offline message
                // and counts as not authorized. The caller then clears the user just as it would
                // for a refusal.
                return await m_HttpHelper.GetAsync<bool>("Authorization/IsAuthorized", "AuthorizeUser", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogException(ex);
                MessagingUtils.SendOfflineMessage();
                return false;
            }
        }


        /// <summary>
        /// JWT segments are unpadded Base64Url, so plain Base64 decoding would not fit them. The
        /// decoded bytes are UTF-8 JSON, deserialized into T.
        /// </summary>
        private T Decode<T>(string toDecode)
        {
            var data = Base64Url.Decode(toDecode);
            var json = Encoding.UTF8.GetString(data, 0, data.Length);

            return JsonConvert.DeserializeObject<T>(json);
        }

        private BellatroOAuthClient GetAuthClient()
        {
            // A new client per call reads CurrentIdentityServerUrl at that moment, so an
            // environment switch in Settings applies to the next request.
            return new BellatroOAuthClient(new Uri(Settings.CurrentIdentityServerUrl), IdentityServerClientId,
                IdentityServerClientPassword, m_NativeHandler.GetHandler);
        }

        /// <summary>
        /// Runs in this order: permission check, error check, decode, member-change check, save,
        /// authorization call, success message. Every failure branch returns before FirstLogin is
        /// cleared. Any exception, such as from a malformed token, ends in navigate_login on the
        /// first launch of this app version, or auth_failed otherwise.
        /// </summary>
        private async Task HandleTokenResponse(TokenResponse tokenResponse, bool fromRefresh)
        {
            try
            {
                // Checked before the token is read, so when permissions are missing nothing is
                // stored and the error page is requested instead.
                if (!await m_PermissionsHelper.HasCriticalPermissions())
                {
                    MessagingService.Current.SendMessage("navigate_to_error_page",
                        Strings.permissions_denied_error);
                    return;
                }

                if (tokenResponse.IsError)
                {
                    Settings.ClearUser();
                    // An HTTP-level failure reads as a server error. Otherwise a failed refresh
                    // means the session expired, and a failed login means invalid credentials.
                    Message = tokenResponse.IsHttpError ? Strings.server_error :
                        fromRefresh ? Strings.session_expired : Strings.invalid_login;
                    if (VersionTracking.IsFirstLaunchForCurrentVersion)
                        MessagingService.Current.SendMessage("navigate_login");
                    else MessagingService.Current.SendMessage("auth_failed");
                    return;
                }

                // Only the first two segments of the header.payload.signature token are decoded.
                var parts = tokenResponse.AccessToken.Split(new[] { '.' });
                var header = Decode<TokenHeader>(parts[0]);
                var claims = Decode<TokenClaims>(parts[1]);

                // Sub must hold a number. Convert.ToInt64 throws on anything else, and the catch
                // below handles that.
                var memberId = Convert.ToInt64(claims.Sub);
                // A stored id of -1 is skipped. A different id means another member signed in, so
                // the previous member's data is torn down: stored 1001 and new 2002 sends
                // teardown_data, while stored -1 does not.
                if (Settings.MemberId != -1 && memberId != Settings.MemberId)
                    MessagingService.Current.SendMessage("teardown_data");

                Settings.MemberId = memberId;
                // The culture is always English for the country in the claim, so a country of ca
                // gives en-ca.
                Settings.CultureCode = $"en-{claims.BellatroCountry}";
                Settings.CountryCode = claims.BellatroCountry;

                Settings.SaveToken(new IdentityToken
                {
                    AccessToken = tokenResponse.AccessToken,
                    ExpiresIn = tokenResponse.ExpiresIn,
                    TokenType = tokenResponse.TokenType,
                    TokenClaims = claims,
                    TokenHeader = header,
                    TokenResponse = tokenResponse,
                    GoodFrom = claims.AuthTime,
                    GoodUntil = claims.Exp,
                    RefreshToken = tokenResponse.RefreshToken
                });


                // The token is already saved when this call runs, so on failure ClearUser runs
                // after that save.
                var authorized = await AuthorizeUser();
                if (!authorized)
                {
                    Settings.ClearUser();
                    Message = Strings.unauthorized;
                    if (VersionTracking.IsFirstLaunchForCurrentVersion)
                        MessagingService.Current.SendMessage("navigate_login");
                    else MessagingService.Current.SendMessage("auth_failed");
                    return;
                }

                var messageKey = fromRefresh ? "token_refreshed_successfully" : "auth_succeeded";
                MessagingService.Current.SendMessage(messageKey);
                // Reached only when every check above has passed.
                Settings.FirstLogin = false;
            }
            catch (Exception exception)
            {
                ErrorHandler.LogException(exception);
                if (VersionTracking.IsFirstLaunchForCurrentVersion) MessagingService.Current.SendMessage("navigate_login");
                else MessagingService.Current.SendMessage("auth_failed");
            }
        }

        private async Task LoginAsync()
        {
            // Checked and set before anything else, so a second tap while a sign-in runs changes
            // nothing.
            if (IsBusy)
                return;

            try
            {
                // Runs on every attempt, even one rejected below for blank input.
                Settings.Clear();

                Message = string.Empty;
                IsBusy = true;

                // The both-blank case is tested first so its combined message wins. Each branch
                // sends auth_failed, and the finally block still resets IsBusy.
                if (UserName.IsBlank() && Password.IsBlank())
                {
                    Message = Strings.username_and_password;
                    MessagingService.Current.SendMessage("auth_failed");
                    return;
                }

                if (UserName.IsBlank())
                {
                    Message = Strings.enter_username;
                    MessagingService.Current.SendMessage("auth_failed");
                    return;
                }

                if (Password.IsBlank())
                {
                    Message = Strings.enter_password;
                    MessagingService.Current.SendMessage("auth_failed");
                    return;
                }

                var authClient = GetAuthClient();

                using var cancelSource = new CancellationTokenSource();
                // If this 60-second timer cancels the request and it throws, the catch below logs
                // out and shows the server-error alert.
                cancelSource.CancelAfter(new TimeSpan(0, 0, 60));

                var response = await authClient.RequestResourceOwnerPasswordAsync(UserName, Password, RequestedScope, null, cancelSource.Token);

                await HandleTokenResponse(response, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogException(ex);
                // LogoutAsync clears IsBusy itself, and the finally below clears it again on the
                // main thread.
                await LogoutAsync();
                MessagingUtils.SendAlert(Strings.error, Strings.server_error);
            }
            finally
            {
                // IsBusy is bound to the view, so the reset is posted to the main thread and may
                // run after this method returns.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
            }
        }

        /// <summary>
        /// Clears the logged-in flags, tears the view model down and sends the app to the login
        /// page. IsBusy is cleared in finally even if Teardown throws.
        /// </summary>
        private async Task LogoutAsync()
        {
            try
            {
                await Task.Delay(0);
                IsBusy = true;
                Settings.IsLoggedIn = false;
                Settings.FirstLogin = true;
                Teardown();
                MessagingService.Current.SendMessage("navigate_login");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void NavigateToLoginTrouble()
        {
            MessagingService.Current.SendMessage("login_trouble_page");
        }

        /// <summary>
        /// Returns quietly when there is no refresh token. A token not yet inside its 15-minute
        /// refresh margin is kept: if MemberId is zero or less, Settings is cleared and login is
        /// requested, otherwise token_is_still_active is sent. Only an expiring token goes through
        /// the refresh grant.
        /// </summary>
        private async Task RefreshTokenAsync()
        {
            if (Settings.IsNull()) throw new Exception("Settings view model not initialized!");
            if (string.IsNullOrWhiteSpace(Settings.CurrentToken?.RefreshToken)) return;

            if (TokenIsStillActive())
            {
                if (Settings.MemberId <= 0)
                {
                    Settings.Clear();
                    MessagingService.Current.SendMessage("navigate_login");
                    return;
                }
                MessagingService.Current.SendMessage("token_is_still_active");
                return;
            }

            try
            {
                IsBusy = true;
                var client = GetAuthClient();
                // Unlike login, this request gets no cancellation timeout.
                var response = await client.RequestRefreshTokenAsync(Settings.CurrentToken.RefreshToken);
                await HandleTokenResponse(response, true);
            }
            catch (Exception ex)
            {
                // The request could not be sent: the identity server is out of reach.
                ErrorHandler.LogException(ex);
                MessagingService.Current.SendMessage("navigate_to_error_page", Strings.offline_message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task TogglePasswordViewAsync()
        {
            if (m_IsToggling) return;
            m_IsToggling = true;
            await Task.Delay(0);
            PasswordEntryIsPassword = !PasswordEntryIsPassword;
            m_IsToggling = false;
        }

        /// <summary>
        /// Expiry is stored as Unix seconds: GoodUntil is added to the epoch, and the token counts
        /// as active only until 15 minutes before that moment. For example, a token expiring at
        /// 12:00 UTC is active at 11:45 and due for refresh at 11:46. GoodUntil must print as an
        /// integer within Int32 range, or int.Parse throws.
        /// </summary>
        private bool TokenIsStillActive()
        {
            if (Settings.CurrentToken.IsNull())
                return false;

            var initialTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var refreshMargin = new TimeSpan(0, 15, 0);
            var goodUntil = initialTime.AddSeconds(int.Parse(Settings.CurrentToken.GoodUntil.ToString()));
            var now = DateTime.UtcNow;
            var refreshTime = goodUntil - refreshMargin;

            return now <= refreshTime;
        }
    }
}
