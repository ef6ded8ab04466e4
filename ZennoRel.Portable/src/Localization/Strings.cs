/*
 * Supplies fixed English text through read-only static properties; each getter returns the same
 * literal on every read. The class holds no state and needs no setup, so any property can be read
 * at any time, from any thread, in any order. Texts with a {0} slot are templates: shown
 * unformatted, the braces appear to the user as written.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Localization
{
    /// <summary>
    /// The app's English texts, one per key. Texts used with string.Format keep their {0};
    /// need_to_update holds a literal {0} that UpgradeViewModel replaces.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class Strings
    {
        public static string about => "About";
        public static string actions => "Actions";
        public static string all => "All";
        public static string application_error => "Application Error";
        public static string beginner => "Beginner";
        public static string buildnumber => "Build";
        public static string call => "Call";
        public static string camera_not_available => "No camera is available on this device.";
        public static string cancel => "Cancel";
        public static string cannot_take_photo => "ZennoRel needs storage and camera permission to take a photo.";
        /// <summary>
        /// Same text as change_profile_picture below, but the two are separate literals, so editing
        /// one leaves the other unchanged.
        /// </summary>
        public static string change_profile => "Change Profile Picture";
        public static string change_profile_picture => "Change Profile Picture";
        public static string choose_from_library => "Choose from Library";
        public static string clear_all => "Clear All";
        public static string cycle_status => "Cycle Status";
        public static string delete => "Delete";
        public static string double_pib => "Double PIB";
        public static string email => "Email";
        /// <summary>
        /// Filled with string.Format, so it needs one argument; string.Format with no argument for
        /// {0} throws FormatException.
        /// </summary>
        public static string enrolled_by => "Enrolled by {0}";
        public static string enter_password => "Please enter your password.";
        public static string enter_username => "Please enter your username or member ID.";
        public static string error => "Error";
        public static string expert => "Expert";
        public static string filter_applied => "Filter Applied";
        public static string filters => "Filters";
        /// <summary>
        /// Differs from no_messages_due_to_filters below: this one says some messages are hidden,
        /// while that one says none match at all.
        /// </summary>
        public static string filters_applied => "Filters are applied, so some messages are hidden.";
        public static string first => "First";
        /// <summary>
        /// The {0} slot takes text such as an address; string.Format(has_be_retired, "x") ends the
        /// sentence with "at x".
        /// </summary>
        public static string has_be_retired => "This app has been retired. You can find out more at {0}";
        public static string info => "Info";
        public static string invalid_login => "The username or password is not correct.";
        /// <summary>
        /// string.Format(joined, "2020") gives "Joined 2020"; any value's ToString fills the slot.
        /// </summary>
        public static string joined => "Joined {0}";
        public static string last_message => "That is the last message.";
        public static string left => "Left";
        public static string loading_member_profile => "Loading member profile...";
        public static string loading_message => "Loading...";
        public static string more_needed => "more needed";
        /// <summary>
        /// Replacing {0} with "1.2" gives "Your version 1.2 is out of date. Please update ZennoRel
        /// to keep using it."
        /// </summary>
        public static string need_to_update => "Your version {0} is out of date. Please update ZennoRel to keep using it.";
        public static string no_downline_messages => "There are no messages from your team yet.";
        /// <summary>
        /// The three "for {0}" texts, here and the two below, take the same single argument in the
        /// same spot at the end of the sentence.
        /// </summary>
        public static string no_email_for => "There is no email address for {0}.";
        public static string no_messages_due_to_filters => "No messages match your filters.";
        public static string no_mobile_phone_number_for => "There is no mobile phone number for {0}.";
        public static string no_personal_messages => "You have no personal messages.";
        public static string no_phone_numbers_for => "There are no phone numbers for {0}.";
        public static string notification_settings => "Notification Settings";
        public static string notifications => "Notifications";
        public static string offline => "Offline";
        public static string offline_message => "ZennoRel cannot reach the server. Please check your connection and try again.";
        public static string ok => "OK";
        public static string password => "Password";
        public static string permission_needed => "Permission Needed";
        public static string permissions_denied_error => "ZennoRel needs storage permission to work. Please allow it in your device settings.";
        /// <summary>
        /// Close to cannot_take_photo above but a separate literal, so their wording can drift
        /// apart when only one is edited.
        /// </summary>
        public static string photo_rationale => "ZennoRel needs storage and camera permission to take your profile picture.";
        public static string pick_not_supported => "Choosing a photo is not supported on this device.";
        public static string picture => "Picture";
        public static string potential_bonus => "Potential Bonus";
        public static string privacy_and_cookies_policy => "Privacy and Cookies Policy";
        public static string profile_settings => "Profile Settings";
        public static string pull_down_to_refresh => "Pull down to refresh";
        public static string reload_zennorel => "Reload ZennoRel";
        public static string retirement_error => "The retirement details could not be opened.";
        public static string return_to_signin => "Return to Sign In";
        public static string right => "Right";
        public static string second => "Second";
        public static string select_all => "Select All";
        public static string server_error => "Something went wrong on the server. Please try again later.";
        public static string session_expired => "Your session has expired. Please sign in again.";
        /// <summary>
        /// A general save-failure text; it names no setting, so the same words fit any failed
        /// change.
        /// </summary>
        public static string setting_update_error => "Your change could not be saved. Please try again.";
        public static string settings => "Settings";
        public static string signing_in => "Signing in...";
        public static string signout => "Sign Out";
        /// <summary>
        /// The key is spelled singout_complete; renaming it breaks every reference to the current
        /// spelling at compile time.
        /// </summary>
        public static string singout_complete => "Signed Out";
        public static string social_settings => "Social Settings";
        public static string stats => "Stats";
        public static string storage_permission_rationale => "ZennoRel needs storage permission to keep your messages on this device.";
        public static string storage_permission_required => "Storage permission is needed to choose a photo.";
        /// <summary>
        /// string.Format(subcategories_selected, 3) gives "3 subcategories selected"; the noun
        /// stays plural, so 1 reads "1 subcategories selected".
        /// </summary>
        public static string subcategories_selected => "{0} subcategories selected";
        public static string take_photo => "Take Photo";
        public static string team_builders_club => "Team Builders Club";
        public static string team_notifications => "Team Notifications";
        public static string text => "Text";
        /// <summary>
        /// string.Format(total_cycles, 12) gives "Total Cycles: 12"; a decimal such as 12.5m gives
        /// "Total Cycles: 12.5" under the current culture's format.
        /// </summary>
        public static string total_cycles => "Total Cycles: {0}";
        public static string unauthorized => "Your account is not authorized to use ZennoRel.";
        public static string upgrade_error => "The update page could not be opened.";
        public static string username_and_password => "Please enter your username and password.";
        public static string username_or_memberId => "Username or Member ID";
        public static string version => "Version";
        public static string you_have_been_signed_out => "You have been signed out.";
    }
}
