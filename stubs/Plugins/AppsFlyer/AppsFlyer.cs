// Stand-in for the AppsFlyer SDK's AppsFlyer class: records the app id it is given, sends nothing.
public static class AppsFlyer
{
    public static string AppId { get; private set; }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void init(string devKey)
    {
    }
}
