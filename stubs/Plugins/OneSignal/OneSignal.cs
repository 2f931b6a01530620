// Stand-in for the OneSignal 2.x SDK's OneSignal class: no push service; IdsAvailable answers a local id and no token.
using System;

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    // The local user id that IdsAvailable answers.
    public static string UserId { get; set; } = Guid.NewGuid().ToString();

    public static UnityBuilder Builder { get; private set; }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
    }

    /// <summary>
    /// Calls back within this call; the SDK calls back later, once the device is registered.
    /// </summary>
    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        if (callback != null)
        {
            callback(UserId, null);
        }
    }

    public class UnityBuilder
    {
        public string appID;
        public string googleProjectNumber;
        public NotificationOpened notificationOpenedDelegate;
        public NotificationReceived notificationReceivedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            notificationReceivedDelegate = inNotificationReceivedDelegate;
            return this;
        }

        /// <summary>
        /// Only stores the builder; no handler is ever called.
        /// </summary>
        public void EndInit()
        {
            Builder = this;
        }
    }
}
