/*
 * Sets up OneSignal push notifications on Awake and relays opened and received notifications to
 * its own static events. On Android it also schedules, repeats and cancels local notifications by
 * calling static methods of a Java class through AndroidJavaClass. The TimeSpan overloads convert
 * the delay to milliseconds, and the overloads without an id draw a random one. Every scheduling
 * overload returns the id, which is what CancelNotification takes.
 */
using UnityEngine;
using System;

namespace DalriVex.Center
{
    [RequireComponent(typeof(SGCenter))]
    public class SGNotification : MonoBehaviour {

        public string oneSignalAppId;
        
        public string googleProjectId;
        
        public static event OneSignal.NotificationOpened OnNotificationOpened;

        public static event OneSignal.NotificationReceived OnNotificationReceived;

        /// <summary>
        /// Each delegate is created once and cached, so every Awake hands OneSignal the same
        /// delegate instance.
        /// </summary>
        private static OneSignal.NotificationOpened openedHandler;

        private static OneSignal.NotificationReceived receivedHandler;

        private void Awake()
        {
            // An empty app id skips OneSignal setup, and then neither event is ever raised.
            if (oneSignalAppId != string.Empty)
            {
                OneSignal.UnityBuilder unityBuilder = OneSignal.StartInit(oneSignalAppId, googleProjectId);
                // Both handlers are registered on the builder before EndInit finishes the setup.
                unityBuilder.HandleNotificationOpened(SGNotification.openedHandler ?? (SGNotification.openedHandler = new OneSignal.NotificationOpened(SGNotification.HandleNotificationOpened)))
                    .HandleNotificationReceived(SGNotification.receivedHandler ?? (SGNotification.receivedHandler = new OneSignal.NotificationReceived(SGNotification.HandleNotificationReceived))).EndInit();
            }
        }

        public static void IdsAvailable(OneSignal.IdsAvailableCallback callback)
        {
            OneSignal.IdsAvailable(callback);
        }
        

        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            if (SGNotification.OnNotificationOpened != null)
            {
                SGNotification.OnNotificationOpened(result);
            }
        }
        
        private static void HandleNotificationReceived(OSNotification result)
        {
            if (SGNotification.OnNotificationReceived != null)
            {
                SGNotification.OnNotificationReceived(result);
            }
        }

        /// <summary>
        /// The Java class that every schedule and cancel call targets.
        /// </summary>
        static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";

        // One generator for all ids: a new Random on each call may repeat seeds when calls come close together.
        static System.Random random = new System.Random();

        /// <summary>
        /// The id is random and is returned; keep it to cancel the notification later.
        /// </summary>
        public static int SendNotification (TimeSpan delay, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            // Next returns a non-negative int below int.MaxValue; two calls can still draw the
            // same id.
            int id = random.Next();

            // The cast to long drops any fraction of a millisecond, so 1.5 ms becomes 1.
            return SendNotification(id, (long) delay.TotalMilliseconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static int SendNotification (int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            return SendNotification(id, (long) delay.TotalMilliseconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static int SendNotification (int id, long delayMs, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            AndroidJavaClass notification = new AndroidJavaClass (fullClassName);
            if (notification != null) {
                // The argument order must match the Java method's parameters, and message is
                // passed twice. The colour is packed as 0xRRGGBB with alpha ignored: (255, 128, 0)
                // gives 16711680 + 32768 + 0 = 16744448.
                notification.CallStatic ("SetNotification", id, delayMs, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", bgColor.r * 65536 + bgColor.g * 256 + bgColor.b, Application.identifier);
            }
            return id;
        }

        public static int SendRepeatingNotification (TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            int id = random.Next();

            return SendRepeatingNotification(id, (long) delay.TotalMilliseconds, (long) timeout.TotalMilliseconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static int SendRepeatingNotification (int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            return SendRepeatingNotification(id, (long) delay.TotalMilliseconds, (long) timeout.TotalMilliseconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static int SendRepeatingNotification (int id, long delayMs, long timeoutMs, string title, string message, Color32 bgColor, bool sound= true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            AndroidJavaClass notification = new AndroidJavaClass (fullClassName);
            if (notification != null) {
                // Here timeoutMs comes right after the second message and before the sound flag,
                // unlike the argument order of SetNotification.
                notification.CallStatic ("SetRepeatingNotification", id, delayMs, title, message, message, timeoutMs, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", bgColor.r * 65536 + bgColor.g * 256 + bgColor.b, Application.identifier);
            }
            return id;
        }

        /// <summary>
        /// Takes the id returned by a SendNotification or SendRepeatingNotification call.
        /// </summary>
        public static void CancelNotification (int id)
        {
            AndroidJavaClass notification = new AndroidJavaClass (fullClassName);
            if (notification != null) {
                notification.CallStatic ("CancelNotification", id);
            }
        }
    }
}
