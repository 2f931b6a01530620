// Stand-in for the OneSignal SDK's OSNotification.
public class OSNotification
{
    public bool isAppInFocus;
    public OSNotificationPayload payload;
}
