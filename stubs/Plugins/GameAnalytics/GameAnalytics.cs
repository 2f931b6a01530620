// Stand-in for the GameAnalytics SDK's GameAnalyticsSDK.GameAnalytics: no server; events are kept in SentEvents.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        // Test hook: every event sent, as "design:name[:value]", "error:Severity:message" or "business:...".
        public static readonly List<string> SentEvents = new List<string>();

        private static readonly GASettings settings = new GASettings();

        public static GASettings SettingsGA
        {
            get { return settings; }
        }

        public static void NewDesignEvent(string eventName)
        {
            SentEvents.Add("design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            SentEvents.Add("design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            SentEvents.Add("error:" + severity + ":" + message);
        }

        /// <summary>
        /// The receipt and signature arguments are not recorded or used here, unlike the SDK, which
        /// sends them with the business event.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            SentEvents.Add(string.Join(":", "business", currency, amount.ToString(CultureInfo.InvariantCulture), itemType, itemId, cartType));
        }
    }
}
