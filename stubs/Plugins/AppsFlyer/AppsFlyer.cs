// Stand-in for the AppsFlyer SDK's AppsFlyer class: records the values it is given, sends nothing.
public static class AppsFlyer
{
    public static bool IsDebug { get; private set; }

    public static string AppId { get; private set; }

    public static string DevKey { get; private set; }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void init(string devKey)
    {
        DevKey = devKey;
    }
}
