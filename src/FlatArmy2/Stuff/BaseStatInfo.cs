/*
 * Holds game tuning values read from a spreadsheet-style grid of group, key and value columns,
 * stored as strings in nested dictionaries. Load fills the groups and then derives the action
 * experience rewards and the two time spans; most other properties parse their value from the
 * strings on each read through GetInt or GetFloat. Getters with a default fall back to it when a
 * key is absent, while those without a default throw, so a required key missing from the sheet
 * fails on first read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DalriVex.FlatArmy2.Stuff
{
    namespace BaseStats
    {
        using Character;

        public class BaseStats : Dictionary<string, StatGroup>
        {
            public float MaxHealth
            {
                get
                {
                    return GetFloat("Character", "Health base", 0);
                }
            }

            public float MaxHealthPerLevel
            {
                get
                {
                    return GetFloat("Character", "Health per character  LeveL", 5);
                }
            }

            public int ReminderNotificationDelay
            {
                get
                {
                    return GetInt("Character", "ReminderNotificationDelay", 48);
                }
            }
            public int SkillResetPrice { get { return GetInt("Character", "SkillResetPrice", 150); } }

            public int GoldForVideo { get { return GetInt("Character", "Gold for video", 0); } }
            public int MaxWarning { get { return GetInt("Character", "MaxWarning", 3); } }
            public float HeadshotMultiplier { get { return GetFloat("Combat", "Headshot Multiplier", 1.5f); } }
            public float CrouchAccuracyMultiplier { get { return GetFloat("Combat", "Crouch accuracy bonus", 1.2f); } }

            public float RegenPower { get { return GetFloat("Combat", "RegenPower", 10f); } }
            public float BerserkPower { get { return GetFloat("Combat", "BerserkPower", 1.5f); } }

            public int MaxExpPerMatchCharacter { get { return GetInt("LvLing", "Character exp max per match"); } }
            public int MaxExpPerMatchSkill { get { return GetInt("LvLing", "Skill exp max per match"); } }

            /// <summary>
            /// Not read from the grid here; stays 0 until set from outside.
            /// </summary>
            public int MaxLevelCharacter { get; set; }

            public int QuestPaycostBase { get { return GetInt("Quests", "Quest_buycost"); } }

            public int TagsForGold { get { return GetInt("Currency", "Tags_for_gold"); } }

            public Dictionary<ActionTypeEnum, int> ExpRewardsPlayer { get; private set; }

            public float ExplosionRadius { get { return GetFloat("Accuracy", "Explosion Radius"); } }
            public int MatchmakingDuration
            {
                get
                {
                    return GetInt("Machmaking", "finding duration", 10);
                }
            }

            public float PremiumMult
            {
                get
                {
                    return GetFloat("Premium", "Premium  Bonus");
                }
            }
            /// <summary>
            /// Returns 10 only when both the short-round and server-test options are on, otherwise
            /// "level duration", with 180 when the key is absent.
            /// </summary>
            public int MatchDuration
            {
                get
                {
                    return (Options.IsShortRound && Options.IsServerTest) ?
                        10 :
                        GetInt("Machmaking", "level duration", 180);
                }
            }

            public TimeSpan GoldForVideoCooldown { get; set; }
            public TimeSpan FreeChestInterval { get; set; }

            internal BaseStats()
            {
                this.ExpRewardsPlayer = new Dictionary<ActionTypeEnum, int>();
            }

            /// <summary>
            /// grid is indexed [column, row]: column 0 holds a group name, column 1 a key and
            /// column 2 the raw value. A row with a group name starts a new, empty group, replacing
            /// any earlier group of that name; key rows below it go into the current group, and a
            /// repeated key overwrites. Group and key are trimmed, the value is not.
            /// </summary>
            public void Load(string[,] grid)
            {
                string group = null;
                // GetUpperBound returns the last index, that of CsvReader's spare row, so < reads
                // every line.
                for (int j = 0; j < grid.GetUpperBound(1); j++)
                {
                    var groupCell = grid[0, j].Trim();
                    if (!string.IsNullOrEmpty(groupCell))
                    {
                        group = groupCell;
                        this[group] = new StatGroup();
                    }

                    var key = grid[1, j].Trim();
                    // A key row before any group row indexes the dictionary with a null group and
                    // throws ArgumentNullException.
                    if (!string.IsNullOrEmpty(key))
                    {
                        this[group][key] = grid[2, j];
                    }
                }

                // Every action type gets an entry, 0 if the CharacterExp group or key is absent.
                foreach (ActionTypeEnum actionType in Helper.GetEnumValues<ActionTypeEnum>())
                {
                    ExpRewardsPlayer[actionType] = GetInt("CharacterExp", actionType.ToString(), 0);
                }

                // FreeChestInterval is in seconds and has no default, so a missing key throws
                // here; the video cooldown is in minutes with 5 as default.
                FreeChestInterval = new TimeSpan(0, 0, GetInt("Character", "FreeChestInterval"));
                GoldForVideoCooldown = new TimeSpan(0, GetInt("Character", "Gold for video cooldown", 5), 0);
            }

            /// <summary>
            /// Truncates the parsed float, so "2.9" gives 2.
            /// </summary>
            public int GetInt(string group, string key, int def)
            {
                return (int)GetFloat(group, key, def);
            }

            public int GetInt(string group, string key)
            {
                return (int)GetFloat(group, key);
            }
            /// <summary>
            /// Parsing uses the invariant culture and allows thousands separators, so "1,500" reads
            /// as 1500 and "1.5" as 1.5. A missing group logs an error and a missing key stays
            /// silent, both returning def; a present but unparsable value throws even though a
            /// default was given.
            /// </summary>
            public float GetFloat(string group, string key, float def)
            {
                float value = 0;
                if (this.ContainsKey(group))
                {
                    if (this[group].ContainsKey(key))
                    {
                        if (float.TryParse(this[group][key], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        {
                            return value;
                        }
                        else
                        {
                            throw new Exception(string.Format("[StuffHolder.GetStat] [{0}|{1}] fail to parse value `{2}`", group, key, this[group][key]));
                        }
                    }
                    else
                    {
                        return def;
                    }
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("[StuffHolder.GetStat] BaseStats dont have group `{0}`", group);
                    return def;
                }
            }
            /// <summary>
            /// Strict form: a missing group, a missing key or an unparsable value all throw.
            /// </summary>
            public float GetFloat(string group, string key)
            {
                float value = 0;
                if (this.ContainsKey(group))
                {
                    if (this[group].ContainsKey(key))
                    {
                        if (float.TryParse(this[group][key], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        {
                            return value;
                        }
                        else
                        {
                            throw new Exception(string.Format("[StuffHolder.GetStat] [{0}|{1}] fail to parse value `{2}`", group, key, this[group][key]));
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("[StuffHolder.GetStat] group `{0}` dont have key `{1}`", group, key));
                    }
                }
                else
                {
                    throw new Exception(string.Format("[StuffHolder.GetStat] BaseStats dont have group `{0}`", group));
                }
            }
        }

        /// <summary>
        /// Maps keys to raw cell strings; parsing happens only in the BaseStats getters.
        /// </summary>
        public class StatGroup : Dictionary<string, string> { }
    }
}
