/*
 * Sends analytics to Firebase Analytics. InitTracker must run before either track method, because
 * it fetches the instance bound to MainActivity. Both track methods log the given name as an event
 * with no parameters.
 */
using Android.OS;
using Android.Views;
using Firebase.Analytics;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Droid.Helpers
{
    public class AndroidFirebaseAnalyticsHelper : IFirebaseAnalytics
    {
        private FirebaseAnalytics m_FirebaseAnalytics;

		public void InitTracker()
		{
			m_FirebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.Instance);
		}

		public void TrackEvent(string eventName)
		{
			m_FirebaseAnalytics.LogEvent(eventName, null);
		}

		public void TrackScreen(string screenName)
		{
			m_FirebaseAnalytics.LogEvent(screenName, null);
		}
    }
}
