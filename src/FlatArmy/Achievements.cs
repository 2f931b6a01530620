/*
 * Defines twenty-five achievement ID strings as compile-time constants, in three
 * blank-line-separated groups, plus one mutable static flag.
 */
namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The class is static and its members are static or const, so no instance is ever created;
    /// const values are copied into calling code at build time, so changing one means rebuilding
    /// every assembly that reads it.
    /// </summary>
    public static class Achievements
    {
        /// <summary>
        /// Each value is ACHIEVEMENT_ID_ followed by the member name's suffix in upper snake case,
        /// for example achievementHeadHunter gives ACHIEVEMENT_ID_HEAD_HUNTER.
        /// </summary>
        public const string achievementGrunt = "ACHIEVEMENT_ID_GRUNT";
        public const string achievementSeasoned = "ACHIEVEMENT_ID_SEASONED";
        public const string achievementHardboiled = "ACHIEVEMENT_ID_HARDBOILED";
        public const string achievementDestroyer = "ACHIEVEMENT_ID_DESTROYER";
        public const string achievementShooter = "ACHIEVEMENT_ID_SHOOTER";
        public const string achievementTrooper = "ACHIEVEMENT_ID_TROOPER";
        public const string achievementBullseye = "ACHIEVEMENT_ID_BULLSEYE";
        public const string achievementGrenadier = "ACHIEVEMENT_ID_GRENADIER";
        public const string achievementHasher = "ACHIEVEMENT_ID_HASHER";
        public const string achievementHeadHunter = "ACHIEVEMENT_ID_HEAD_HUNTER";

        public const string achievementAFistfulOfDollars = "ACHIEVEMENT_ID_A_FISTFUL_OF_DOLLARS";
        public const string achievementForAFewDollarsMore = "ACHIEVEMENT_ID_FOR_A_FEW_DOLLARS_MORE";
        public const string achievementLordOfWar = "ACHIEVEMENT_ID_LORD_OF_WAR";
        public const string achievementThreeInARow = "ACHIEVEMENT_ID_THREE_IN_A_ROW";
        public const string achievementSerialKiller = "ACHIEVEMENT_ID_SERIAL_KILLER";
        public const string achievementPayback = "ACHIEVEMENT_ID_PAYBACK";
        public const string achievementLiveDieRepeat = "ACHIEVEMENT_ID_LIVE_DIE_REPEAT";
        public const string achievementEverySecondCounts = "ACHIEVEMENT_ID_EVERY_SECOND_COUNTS";

        public const string achievementUltraviolence = "ACHIEVEMENT_ID_ULTRAVIOLENCE";
        public const string achievementExclusive = "ACHIEVEMENT_ID_EXCLUSIVE";
        public const string achievementBulletproof = "ACHIEVEMENT_ID_BULLETPROOF";
        public const string achievementWellBeTogetherInParadise = "ACHIEVEMENT_ID_WELL_BE_TOGETHER_IN_PARADISE";
        public const string achievementObstaclesInOurPath = "ACHIEVEMENT_ID_OBSTACLES_IN_OUR_PATH";
        public const string achievementGraduate = "ACHIEVEMENT_ID_GRADUATE";
        public const string achievementMyFirstTime = "ACHIEVEMENT_ID_MY_FIRST_TIME";

        /// <summary>
        /// Unlike the constants above, this field is neither const nor readonly: it starts as true,
        /// and any code in the process can read or reset it.
        /// </summary>
        public static bool NeedAchieveBulletproof = true;
    }
}
