/*
 * Holds the game's shared compile-time settings, plus two computed strings: a dotted protocol tag
 * assembled from runtime flags, and a store address built from the bundle identifier.
 */
using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Flat army project constants
    /// </summary>
    public class Constants
    {
        public const string WebServerPublic = "https://game-api.example";
        public const string WebServerStage = "http://game-api-stage.example";

        public const string photonAppId = "YOUR_PHOTON_APP_ID";
        public const string photonChatAppId = "YOUR_PHOTON_CHAT_APP_ID";

        public const float tickInterval = 0.05f;

        public const float maxPlayerSpeed = 4f; // метров в секунду
        public const int respawnCooldown = 4; // спавн каждые 4 секунды
        public const int maxPlayersInRoom = 4; // максимум 4 игрока в комнате

        public const float maxElo = 9000f;
        public const int serverVersion = 1;

        public const int maxArmorParts = 2;
        public const int maxWeaponParts = 3;
        public const int maxCommonParts = 1;

        public const int MaxPing = 220;
        public const int MaxVariance = 150;

        public const float RegenPower = 0.3f;
        public const float RegenInterval = 0.1f;

        public const float BerserkPower = 1.5f;
        public const float BerserkDamage = 2f;

        public const float CoolingSpeed = 25;
        public const float InvulnerableDuration = 1.5f;

        public const int BonusSpawnInterval = 30;
        public const int BigBonusSpawnInterval = 61;

        public const int CollectSpawnInterval = 6;

        public const int StartGrenadesCount = 2;
        public const int MaxGrenades = 3;

        /// <summary>
        /// Joins the parts with dots in a fixed order: "mobile", then "cheater" when
        /// CharacterData.Instance exists and reports IsCheater, then "test" when
        /// Options.IsServerTest is set, then ProtocolVersion. Example: with test mode on and no
        /// cheater flag the result is "mobile.test.6", and with neither flag it is "mobile.6". The
        /// null check lets this run before CharacterData.Instance exists.
        /// </summary>
        public static string protocolVersion
        {
            get
            {
                var parts = new System.Collections.Generic.List<string>();
                parts.Add("mobile");

                if (CharacterData.Instance != null && CharacterData.Instance.IsCheater)
                {
                    parts.Add("cheater");
                }

                if (Options.IsServerTest)
                {
                    parts.Add("test");
                }

                parts.Add(ProtocolVersion.ToString());

                return string.Join(".", parts.ToArray());
            }
        }

        /// <summary>
        /// Appends Bundle.identifier to a fixed prefix on every read.
        /// </summary>
        public static string MarketLink
        {
            get
            {
                return "market://details?id=" + Bundle.identifier;
            }
        }
        /// <summary>
        /// protocolVersion appends this constant, not serverVersion, as its last segment.
        /// </summary>
        public const int ProtocolVersion = 6;

    }
}
