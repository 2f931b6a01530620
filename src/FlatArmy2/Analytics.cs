/*
 * Gathers the game's analytics calls in one place. Each Log method builds a colon-joined event
 * name from a fixed group and its arguments, then passes it to SGAnalytics, with a number where
 * one is given. LogCustomEvent instead passes a schema object to SGCustomAnalytics. The nested
 * schema classes each supply a table name and the row's values in a fixed order.
 */
using System.Linq;
using DalriVex.Center;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The game's analytics calls. Design events go to GameAnalytics through SGAnalytics, named
    /// "Group:action:detail" with empty parts left out; custom rows go to the backend through
    /// SGCustomAnalytics.
    /// </summary>
    public static class Analytics
    {
        public static void LogLogin(string action, string detail)
        {
            SGAnalytics.LogEvent(EventName("Login", action, detail));
        }

        public static void LogSocial(string action, string detail)
        {
            SGAnalytics.LogEvent(EventName("Social", action, detail));
        }

        public static void LogSocial(string action, string detail, int value)
        {
            SGAnalytics.LogEvent(EventName("Social", action, detail), value);
        }

        public static void LogScreen(string screen)
        {
            SGAnalytics.LogEvent(EventName("Screen", screen));
        }

        public static void LogNetwork(string action, string detail, int value)
        {
            SGAnalytics.LogEvent(EventName("Network", action, detail), value);
        }

        public static void LogTutorial(string stage, string action)
        {
            SGAnalytics.LogEvent(EventName("Tutorial", stage, action));
        }

        public static void LogOptions(string option, string value)
        {
            SGAnalytics.LogEvent(EventName("Options", option, value));
        }

        /// <summary>
        /// One row of the schema's table, sent to /api/custom_event.
        /// </summary>
        public static void LogCustomEvent(ICustomEventSchema schema)
        {
            SGCustomAnalytics.LogCustomEvent(schema, null);
        }

        static string EventName(params string[] parts)
        {
            // Null or empty parts are dropped, so EventName("Login", "start", "") gives
            // "Login:start", with no empty segment or trailing colon.
            return string.Join(":", parts.Where(o => !string.IsNullOrEmpty(o)).ToArray());
        }

        /// <summary>
        /// What the chests of one match gave, sent when the chest window closes.
        /// </summary>
        public class CombatRewardsSchema : ICustomEventSchema
        {
            public int TotalCommonParts { get; set; }
            public int TotalUncommonParts { get; set; }
            public int TotalRareParts { get; set; }
            public int TotalCommonTokens { get; set; }
            public int TotalUncommonTokens { get; set; }
            public int TotalRareTokens { get; set; }
            public int TotalTags { get; set; }
            public int TotalGold { get; set; }
            public bool WatchAd { get; set; }

            /// <summary>
            /// Name of the table this row belongs to.
            /// </summary>
            public string Name
            {
                get { return "combat_rewards"; }
            }

            public object[] ToObjectArray()
            {
                // The values carry no names, so their position in this array is the only thing
                // that tells them apart.
                return new object[] { TotalCommonParts, TotalUncommonParts, TotalRareParts, TotalCommonTokens, TotalUncommonTokens, TotalRareTokens, TotalTags, TotalGold, WatchAd };
            }
        }

        /// <summary>
        /// One crafted weapon or armour.
        /// </summary>
        public class CraftSchema : ICustomEventSchema
        {
            public string CraftResult { get; set; }
            public string CraftType { get; set; }
            public string Rarity { get; set; }

            public string Name
            {
                // Name of the table this row belongs to.
                get { return "craft"; }
            }

            public object[] ToObjectArray()
            {
                // Positional values, in the same way as CombatRewardsSchema.
                return new object[] { CraftResult, CraftType, Rarity };
            }
        }
    }
}
