// Stand-in for the GameAnalytics SDK's GameAnalyticsSDK.Events.GA_Error: records the event like GameAnalytics.NewErrorEvent.
namespace GameAnalyticsSDK.Events
{
    public static class GA_Error
    {
        public static void NewEvent(GAErrorSeverity severity, string message)
        {
            GameAnalytics.NewErrorEvent(severity, message);
        }
    }
}
