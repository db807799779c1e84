// Stand-in for the Adjust attribution plug-in (com.adjust.sdk): tracking an event logs its token.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string EventToken { get; private set; }

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            UnityEngine.Debug.Log("Adjust: event " + adjustEvent.EventToken);
        }
    }
}
