/*
 * Message key strings for login success or failure, terms acceptance, image updates, registration,
 * sign-out, verification, teardown, token checks, push unregistration and version checks. Sender
 * and subscriber must use the same constant, because a key that differs by one character reaches
 * no subscriber.
 */
namespace ZennoRel.Portable.Constants
{
    public class MessagingConstants
    {
        public const string LandedOnTabs = "landed_on_tabs";
        public const string LoginFailureMessageKey = "auth_failed";
        public const string LoginSuccessMessageKey = "auth_succeeded";
        public const string MemberHasAcceptedTerms = "member_has_accepted_terms";
        public const string ProfileImageUpdated = "profile_image_updated";
        public const string RegistrationComplete = "registration_complete";
        public const string SettingsImageUpdated = "settings_image_updated";
        public const string SignOut = "sign_out";
        public const string StartVerification = "start_verification";
        public const string Teardown = "teardown_data";
        public const string TokenIsStillActive = "token_is_still_active";
        public const string TokenRefreshedSuccessfully = "token_refreshed_successfully";
        public const string UnregisterNotifications = "unregister_push_notifications";
        public const string VerifyTokenIsStillActive = "verfiy_that_token_is_still_active";
        public const string VersionIsOk = "version_ok";
    }
}
