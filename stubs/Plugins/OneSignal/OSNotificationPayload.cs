// Stand-in for the OneSignal SDK's OSNotificationPayload.
using System.Collections.Generic;

public class OSNotificationPayload
{
    public string notificationID;
    public string title;
    public string body;
    public Dictionary<string, object> additionalData;
}
