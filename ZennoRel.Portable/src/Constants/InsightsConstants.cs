/*
 * Holds four API key strings for Insights, split by platform (Android, iOS) and by production or
 * development build.
 */
namespace ZennoRel.Portable.Constants
{
    public static class InsightsConstants
    {
        public const string ZennoRelApiKeyAndroid = "YOUR_INSIGHTS_API_KEY_ANDROID";
        public const string ZennoRelApiKeyDevAndroid = "YOUR_INSIGHTS_API_KEY_DEV_ANDROID";
        public const string ZennoRelApiKeyDevIos = "YOUR_INSIGHTS_API_KEY_DEV_IOS";
        public const string ZennoRelApiKeyIos = "YOUR_INSIGHTS_API_KEY_IOS";
    }
}
