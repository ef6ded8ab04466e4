/*
 * Analytics tracker that can be initialized and then records event names and screen names.
 */
namespace ZennoRel.Portable.Interfaces
{
    public interface IFirebaseAnalytics
    {
        void InitTracker();

        void TrackEvent(string eventName);

        void TrackScreen(string screenName);
    }
}
