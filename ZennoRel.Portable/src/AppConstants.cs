using ZennoRel.Portable.Constants;

namespace ZennoRel.Portable
{
    /// <summary>
    /// Both links hold a literal {cc} that callers replace with the culture code.
    /// </summary>
    public static class AppConstants
    {
        public const string PRIVACY_POLICY = UrlConstants.PrivacyAndCookiesPolicy;
        public const string TERMS_OF_USE = UrlConstants.TermsOfUse;
    }
}
