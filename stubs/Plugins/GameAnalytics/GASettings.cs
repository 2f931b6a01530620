// Stand-in for the GameAnalytics SDK's settings object (GameAnalytics.SettingsGA): plain values.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public class GASettings
    {
        // Keys by platform index (0 iOS, 1 Android).
        public readonly Dictionary<int, string> GameKeys = new Dictionary<int, string>();
        public readonly Dictionary<int, string> SecretKeys = new Dictionary<int, string>();

        public List<string> Build { get; set; }

        public bool InfoLogEditor { get; set; }

        public bool InfoLogBuild { get; set; }

        public bool SubmitErrors { get; set; }

        public bool SubmitFpsAverage { get; set; }

        public bool SubmitFpsCritical { get; set; }

        public int FpsCriticalThreshold { get; set; }

        public void UpdateGameKey(int index, string key)
        {
            GameKeys[index] = key;
        }

        public void UpdateSecretKey(int index, string secret)
        {
            SecretKeys[index] = secret;
        }
    }
}
