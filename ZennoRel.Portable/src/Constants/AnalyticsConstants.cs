/*
 * String constants for analytics labels for screens and events, plus tracking IDs. The values are
 * free text, some with spaces and some with underscores, so callers pass each constant as it
 * stands.
 */
namespace ZennoRel.Portable.Constants
{
    public class AnalyticsConstants
    {
        public const string About = "About";
        public const string Credits = "Credits";
        public const string DownlineProfile = "Downline Profile";
        public const string Error = "Error";
        public const string FilterNotifications = "Notifications_Filter";
        /// <summary>
        /// Development and production use separate IDs, and this class does not choose between
        /// them.
        /// </summary>
        public const string GoogleTrackingIdDev = "YOUR_GOOGLE_TRACKING_ID_DEV";
        public const string GoogleTrackingIdProd = "YOUR_GOOGLE_TRACKING_ID_PROD";
        public const string Help = "Help";
        public const string Login = "Login";
        public const string LoginHelp = "LoginHelp";
        public const string MyProfile = "My Profile";
        public const string Notifications = "Notifications";
        public const string Offline = "Offline";
        public const string ProfilePullToRefresh = "Profile Pull to Refresh";
        public const string Settings = "Settings";
        public const string SocialMediaPost = "Social Media Post";
        public const string Splash = "Splash";
        public const string TermsAndConditions = "Terms And Conditions";
        public const string Update = "Update";
        public const string Retirement = "Retirement";
    }
}
