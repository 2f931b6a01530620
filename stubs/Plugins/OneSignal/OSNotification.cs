// Stand-in for the OneSignal SDK's OSNotification.
public class OSNotification
{
}
