/*
 * Navigation key strings for the about, downline profile, error, filter, login, main tabs,
 * preferences, splash, terms, upgrade, login trouble and app retirement screens. There are also
 * keys for leaving the login trouble page, contacting customer care and the forgotten username or
 * password flows. The values follow no single prefix, so match them by constant and not by the
 * shape of the string.
 */
namespace ZennoRel.Portable.Constants
{
    public static class NavigationConstants
    {
        public const string NavigateToAbout = "navigate_about";

        public const string NavigateToDownlineProfile = "move_to_downline_profile";

        public const string NavigateToErrorPage = "navigate_to_error_page";

        public const string NavigateToFilterPage = "navigate_filter_page";

        public const string NavigateToFilterSubPage = "navigate_filter_subpage";

        public const string NavigateToLogin = "navigate_login";

        public const string NavigateToMainTabs = "navigate_main_tabs";

        public const string NavigateToPreferences = "navigate_preferences";

        public const string NavigateToSplash = "navigate_splash";

        public const string NavigateToTermsFromStartup = "navigate_terms_startup";

        public const string NavigateToUpgrade = "navigate_upgrade";

        public const string NavigateToLoginTroublePage = "login_trouble_page";

        public const string NavigateAwayFromLoginTroublePage = "pop_login_trouble_page";

        public const string ContactCustomerCare = "contact_customer_care";

        public const string ForgotBelsatorUsername = "forgot_belsator_username";

        public const string ForgotPassword = "forgot_password";

        public const string NavigateToAppRetirement = "navigate_app_retirement";
    }
}
