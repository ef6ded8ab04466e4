/*
 * Web addresses with tracking query parameters for password and username recovery, customer care,
 * privacy and terms of use. The last three contain a literal {cc} segment that callers must
 * replace, since nothing here fills it in.
 */
namespace ZennoRel.Portable.Constants
{
    public class UrlConstants
    {
        public const string ForgotPassword = "https://backoffice.vendor.example/ForgotPassword?utm_source=zennorel&utm_medium=app";
        public const string ForgotBelsatorUsername = "https://backoffice.vendor.example/ForgotUsername?utm_source=zennorel&utm_medium=app";
        public const string CustomerCare = "https://www.vendor.example/{cc}/contact-us?utm_source=zennorel&utm_medium=app";
        public const string PrivacyAndCookiesPolicy = "https://www.vendor.example/{cc}/privacy-policy?utm_source=zennorel&utm_medium=app";
        public const string TermsOfUse = "https://www.vendor.example/{cc}/terms-of-use?utm_source=zennorel&utm_medium=app";
    }
}
