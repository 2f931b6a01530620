// Stand-in for the GameAnalytics SDK's GameAnalyticsSDK.GAErrorSeverity.
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Critical = 5
    }
}
