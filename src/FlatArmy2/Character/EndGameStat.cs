/*
 * Collects the results of one finished match for display: one EndGamePlayerStat row per
 * participant, the local player's row, team scores and rewards, plus before-and-after snapshots of
 * character level, rating and skill groups. Each snapshot stores its before values when Init or
 * its constructor runs, while every after value is read live from CharacterData.Instance on each
 * access. The snapshots therefore have to be taken before the match results are applied to the
 * character, otherwise before and after show the same numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DalriVex.FlatArmy2.Character.Comparator;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
    public class EndGamePlayerStat
    {
        public string pid;
        public int place;
        public int chestKeyCount;
        public string nickname;
        public int scorePersonal;
        public int realScore;
        public int team;
        public float scoreChangeTime;
        public bool isBot;
        public float? elo;
        public Sprite avatar;
        public bool isPremiumPlayer;

        public string accuracy;
        public int shootHits;
        public int shootMiss;
        public float damage;
        public float damageTaken;
        public int headshots;
        public int killstreak;
        public int kills;
        public int deaths;
        public int assists;
        public int[] favoriteWeaponInfo;
        public float maxHealth;
        public bool isPlayWithFriend;
        /// <summary>
        /// Builds the compact score line as (score) kills/deaths/assists; with scorePersonal 120,
        /// kills 5, deaths 2 and assists 1 it returns "(120) 5/2/1".
        /// </summary>
        public string GetStats()
        {
            return string.Format("({0}) {1}/{2}/{3}", this.scorePersonal, this.kills, this.deaths, this.assists);
        }
    }

    public class EndGameStat
    {
        public List<EndGamePlayerStat> players;

        public EndGamePlayerStat localPlayer;
        
        public GameTypeEnum gameType;
        public bool isOfflineMode;
        public ActionsTracker actions;
        public Dictionary<int, int> teamScore;

        public Comparator.ComparatorResult CompareResult { get; internal set; }

        public string roomName;

        public float roomElo;

        public string mapKey;
        public bool isMaster;

        /// <summary>
        /// Level progress of the character: BeforeLevel and BeforeProgress are frozen by Init,
        /// while AfterLevel and AfterProgress read the current CharacterData on every get.
        /// </summary>
        public class CharacterStat
        {
            public int Experience { get; set;}
            public int Premium { get; set;}
            public int BeforeLevel { get; private set; }
            public float BeforeProgress { get; private set; }
            public int AfterLevel { get { return CharacterData.Instance.Info.Level; } }
            public float AfterProgress { get { return (float)CharacterData.Instance.ExpInfo.ExpProgress; } }
            public bool IsMaxLevel { get; set; }

            /// <summary>
            /// Copies the ExpContainer's progress at call time; beforeLevel falls back to 0 when
            /// the caller passes none, so the caller has to supply it to get a real before level.
            /// </summary>
            public void Init(ExpContainer exp, int beforeLevel = 0)
            {
                this.BeforeLevel = beforeLevel;
                this.BeforeProgress = (float)exp.ExpProgress;
            }
        }
        public class EloStat
        {
            public float Value { get; set; }
            public bool IsRating { get; set; }
            /// <summary>
            /// Rating built from the pre-match Elo in Init; all three Before value properties read
            /// from it, so they throw NullReferenceException until Init has run.
            /// </summary>
            RatingInfo beforeRating;
            public float BeforeElo { get { return beforeRating.Elo; } }
            public int BeforeLevel { get { return beforeRating.Division; } }
            public float BeforeProgress { get { return beforeRating.CurrentInterval.GetPercent(this.BeforeElo); } }
            public Sprite BeforeLeftIcon { get; private set; }
            public Sprite BeforeRightIcon { get; private set; }
            public float AfterElo { get { return CharacterData.Instance.Info.Rating.Elo.Value; } }
            public int AfterLevel { get { return CharacterData.Instance.Info.Rating.Division; } }
            public float AfterProgress { get { return CharacterData.Instance.Info.Rating.CurrentInterval.GetPercent(this.AfterElo); } }
            public Sprite AfterLeftIcon
            {
                get
                {
                    var rating = CharacterData.Instance.Info.Rating;
                    if (rating == null)
                    {
                        return null;
                    }
                    return rating.Icon;
                }
            }
            /// <summary>
            /// Null when the current rating has no next step, that is when the following 150-point
            /// step would start at 9000 Elo or higher.
            /// </summary>
            public Sprite AfterRightIcon
            {
                get
                {
                    var next = CharacterData.Instance.Info.Rating.Next;
                    if (next == null)
                    {
                        return null;
                    }
                    return next.Icon;
                }
            }

            /// <summary>
            /// Captures the before rating and its two icons; the right icon is the next step's
            /// icon, or null at the top of the ladder.
            /// </summary>
            public void Init(float beforeElo)
            {
                this.beforeRating = new RatingInfo(beforeElo);
                BeforeLeftIcon = this.beforeRating.Icon;

                RatingInfo next = this.beforeRating.Next;
                BeforeRightIcon = (next != null ? next.Icon : null);
            }
        }
        
        /// <summary>
        /// Skill group progress for one damage type: the constructor looks up the live
        /// SkillGroupItem from CharacterData and stores the given before values, and AfterProgress
        /// keeps reading that item. IsMaxLevel is copied once at construction, not kept live.
        /// </summary>
        public class SkillGroupStat
        {
            SkillGroupItem skillGroup;
            public SkillGroupStat(DamageTypeEnum type, int beforeLevel = 0, float beforeProgress = 0)
            {
                this.Type = type;
                this.Icon = Helper.GetMeshIcon(type);
                this.skillGroup = CharacterData.Instance.GetSkillGroup(type);
                this.BeforeLevel = beforeLevel;
                this.BeforeProgress = beforeProgress;
                this.IsMaxLevel = skillGroup.IsMaxLevel;
            }

            public int Experience { get; set;}
            public int Premium { get; set;}
            public Sprite Icon { get; private set; }
            public DamageTypeEnum Type { get; private set; }
            public int BeforeLevel { get; set; }
            public float BeforeProgress { get; set; }
            public float AfterProgress { get { return skillGroup.DisplayProgress; } }
            public bool IsMaxLevel { get; set; }
        }

        public CharacterStat characterStat;
        public EloStat eloStat;
        public List<SkillGroupStat> skillStats;
        public List<WeaponItem> weaponLevelups;
        public List<CharLevelingInfo> characterLevelUps;

        public float PlayersBotStronger;
        public float PlayersBotWeaker;

        public float advantagePvP;
        public float advantage;
        public float advantagePvE;

        public int hardEloReward;
        public int softEloReward;
        
        public int tagsCombatReward;
        internal int tagsPremReward;

        /// <summary>
        /// Creates the character and rating snapshots and empty lists for skill stats and
        /// level-ups, so callers can Add to them without null checks; players, teamScore,
        /// localPlayer and actions stay null until assigned.
        /// </summary>
        public EndGameStat()
        {
            this.characterStat = new CharacterStat();
            this.eloStat = new EloStat();

            this.skillStats = new List<SkillGroupStat>();
            this.weaponLevelups = new List<WeaponItem>();
            this.characterLevelUps = new List<CharLevelingInfo>();
        }
    }
}
