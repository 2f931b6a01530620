/*
 * Applies game events to the current CharacterData: setting the active character, granting reward
 * items, and turning an EndGameStat into experience, Elo, currency, quest progress and profile
 * counters. After a change it asks AccountManager, when one is set, to save, and sends Main the
 * messages that rebuild the armory, notifications and character model. Level-up and Elo-step
 * rewards are queued as lists in Main's data model. Every method works on CharacterData.Instance,
 * so a character has to be set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
    /// <summary>
    /// The game's changes to the current character: rewards, match results, and the interface
    /// refresh that follows them.
    /// </summary>
    public static class CharacterDataLayer
    {
        /// <summary>
        /// Elo moved by a rated match at most.
        /// </summary>
        private const float EloFactor = 32f;

        public static AccountManager Manager { get; set; }

        /// <summary>
        /// Makes the character current; a registered one may be uploaded.
        /// </summary>
        public static void SetCharacterData(CharacterData data)
        {
            CharacterData.Instance = data;
            // IsReady stays false while the tutorial still requires registration.
            data.IsReady = !data.TutorialNeedRegistration;
            data.SessionStart();
            UpdateInterface();
        }

        public static void UpdateInterface()
        {
            // Does nothing when Main has no instance, so character data can change without an
            // interface to refresh.
            if (Main.Instance == null)
            {
                return;
            }
            Main.Send("rebuild_armory", null);
            Main.Send("notifications_update", null);
            Main.Send("update_character_model", null);
        }

        /// <summary>
        /// Gives a reward to the character: currency, parts, a token, a weapon or armour, or premium
        /// days. A random item gives what it rolled.
        /// </summary>
        public static void AddRewardItem(IDisplayItem item)
        {
            var data = CharacterData.Instance;
            var random = item as IRandomItem;
            if (random != null)
            {
                // A random item gives its DisplayItem when set and otherwise its RandomItem; the
                // chosen item then goes through the same type checks as any other.
                item = random.DisplayItem ?? random.RandomItem;
            }

            // The checks run in order and the first match wins. An unknown type is only logged,
            // and a save is still requested.
            if (item is CurrencyItem)
            {
                var currency = (CurrencyItem)item;
                data.ChangeCurrency(currency.CurrencyType, currency.Amount);
            }
            else if (item is InventoryItem)
            {
                data.ChangeInventoryItemsAmount((InventoryItem)item);
            }
            else if (item is TokenInventoryItem)
            {
                data.ChangeInventoryTokenAmount((TokenInventoryItem)item);
            }
            else if (item is WeaponItem)
            {
                data.AddNewWeapon((WeaponItem)item);
            }
            else if (item is ArmorItem)
            {
                data.AddNewArmor((ArmorItem)item);
            }
            else if (item is StuffWeapon)
            {
                // Stuff definitions are turned into owned items through their StuffId before being
                // added.
                data.AddNewWeapon(WeaponItem.Create(((StuffWeapon)item).StuffId));
            }
            else if (item is StuffArmor)
            {
                data.AddNewArmor(ArmorItem.Create(((StuffArmor)item).StuffId));
            }
            else if (item is PremiumItem)
            {
                // Amount counts days; for example, 7 adds TimeSpan.FromDays(7).
                data.AddPremiumTime(TimeSpan.FromDays(((PremiumItem)item).Amount), false);
            }
            else if (item is PremiumCustom)
            {
                data.AddPremiumTime(TimeSpan.FromDays(((PremiumCustom)item).Amount), false);
            }
            else
            {
                Debug.LogWarning("[CharacterDataLayer] Unknown reward " + item);
            }
            if (Manager != null)
            {
                Manager.NeedSave();
            }
        }

        /// <summary>
        /// Applies a finished match to the character (experience, rating and its rewards, quests,
        /// profile counters) and fills the before/after values of the reward screen.
        /// </summary>
        public static EndGameStat ApplyCombatStats(EndGameStat stat)
        {
            var data = CharacterData.Instance;
            // gameType is null when the type is not listed; experience is then still given, but
            // rating is not.
            var gameType = StuffHolder.GameTypes.FirstOrDefault(o => o.Type == stat.gameType);
            // With no actions the table is empty, so experience and quest progress come out as
            // zero.
            var actions = stat.actions != null ? stat.actions.GetTotalActions() : new Dictionary<ActionTypeEnum, float>();
            // The level is read before any experience is added, so the loop below can list every
            // level gained.
            int beforeLevel = data.Info.Level;

            // The before-values for the reward screen are captured here, before the character
            // changes.
            stat.characterStat.Init(data.ExpInfo, beforeLevel);
            stat.eloStat.Init(data.Info.Rating.Elo);

            for (int i = 0; i < stat.players.Count; i++)
            {
                // Places are 1-based and follow list order, so the first player gets place 1.
                stat.players[i].place = i + 1;
            }

            var local = stat.localPlayer;
            if (local != null)
            {
                local.isPremiumPlayer = data.IsPremiumPlayer;
                // The last normal key opens the chest of the premium roll (ChestWindow: 5 - place).
                local.chestKeyCount = Math.Max(0, 5 - local.place);
                data.Profile.games++;
                data.Profile.kills += local.kills;
                data.Profile.deaths += local.deaths;
                data.Profile.assists += local.assists;
                data.Profile.headshots += local.headshots;
                data.Profile.killstreak = Math.Max(data.Profile.killstreak, local.killstreak);
                data.Profile.UpdateAccuracy(local.shootHits, true);
                data.Profile.UpdateAccuracy(local.shootMiss, false);
            }

            if (gameType == null || gameType.GivesExp)
            {
                // Each action count is multiplied by its rate in ExpRewardsPlayer, the products
                // are summed, and the total is truncated to int; for example, 5 kills at 10 and 2
                // assists at 4 give 58.
                int exp = (int)actions.Sum(a => a.Value * StuffHolder.Stats.ExpRewardsPlayer[a.Key]);
                int maxExp = StuffHolder.Stats.MaxExpPerMatchCharacter;
                // A cap of zero or less means no cap.
                if (maxExp > 0)
                {
                    exp = Math.Min(exp, maxExp);
                }
                stat.characterStat.Experience = exp;
                // The premium bonus is the share above 1: with PremiumMult 1.5 and 58 exp it is
                // (int)29 = 29, so 87 is added in total.
                stat.characterStat.Premium = data.IsPremiumPlayer ? (int)(exp * (StuffHolder.Stats.PremiumMult - 1)) : 0;
                data.ExpInfo.AddExp(exp + stat.characterStat.Premium);
            }
            // Runs once per level gained; going from 4 to 6 handles levels 5 and 6. A level with
            // no LevelingCharacter entry still queues its pop-up entry.
            for (int level = beforeLevel + 1; level <= data.Info.Level; level++)
            {
                var info = StuffHolder.LevelingCharacter.ElementAtOrDefault(level);
                if (info != null)
                {
                    stat.characterLevelUps.Add(info);
                }
                AddLevelupInfo(LevelupPopupWindow.Fields.CharacterLevelUpInfo, new LevelUpContent { Level = level });
            }
            stat.characterStat.IsMaxLevel = data.Info.Level >= StuffHolder.Stats.MaxLevelCharacter;

            // Rating changes only in listed game types that give rating, when the match was not
            // offline and there is a local player.
            if (gameType != null && gameType.GivesRating && !stat.isOfflineMode && local != null)
            {
                ApplyElo(data, stat, local);
            }

            // Every quest is offered every action total.
            foreach (var quest in data.Quests)
            {
                foreach (var action in actions)
                {
                    quest.AddProgress(action.Key, action.Value);
                }
            }

            if (Manager != null)
            {
                Manager.NeedSave(true);
            }
            UpdateInterface();
            return stat;
        }

        /// <summary>
        /// Elo against the room's rating: the top half of the table wins, the bottom half loses,
        /// the middle place draws. Each rating step above the best one reached pays its reward once.
        /// </summary>
        private static void ApplyElo(CharacterData data, EndGameStat stat, EndGamePlayerStat local)
        {
            float elo = data.Info.Rating.Elo;
            // advantage is the distance above the middle place. With 6 players the middle is 3.5,
            // so place 2 gives 1.5 (a win) and place 5 gives -1.5 (a loss); with 5 players, place
            // 3 gives 0 (a draw).
            float advantage = (stat.players.Count + 1) / 2f - local.place;
            float score = advantage > 0 ? 1f : (advantage < 0 ? 0f : 0.5f);
            // Elo expected score against roomElo: equal ratings give 0.5, and a room 400 points
            // higher gives 1/(1+10), about 0.09.
            float expected = 1f / (1f + Mathf.Pow(10f, (stat.roomElo - elo) / 400f));
            // The change is at most EloFactor in either direction; a win at an expected score of
            // 0.5 adds 16. The result is clamped to 0 .. LADDER_MAX_ELO - 1.
            float after = Mathf.Clamp(elo + EloFactor * (score - expected), 0, RatingInfo.LADDER_MAX_ELO - 1);

            stat.advantage = advantage;
            stat.eloStat.IsRating = true;
            // Records the change after clamping, so it can be smaller than the unclamped change.
            stat.eloStat.Value = after - elo;
            data.Info.Rating.Elo = after;
            data.Profile.ratingGames++;
            data.Season.GameCount++;

            // Only steps above the best one ever reached pay, so dropping and climbing back does
            // not pay twice; a step with no EloRewards entry pays nothing.
            for (int index = data.MaxRating.Index + 1; index <= data.Info.Rating.Index; index++)
            {
                var reward = StuffHolder.EloRewards.FirstOrDefault(o => o.Index == index);
                if (reward != null)
                {
                    stat.hardEloReward += reward.HardReward;
                    stat.softEloReward += reward.SoftReward;
                    var step = RatingInfo.FromIndex(index);
                    AddLevelupInfo(LevelupPopupWindow.Fields.EloLevelUpInfo, new EloRewardContent { Tags = reward.SoftReward, Gold = reward.HardReward, Icon = step.Icon, DisplayText = step.RankName });
                }
            }
            // MaxRating only grows, and it is updated after the loop so the loop starts from the
            // old best.
            if (after > data.MaxRating.Elo)
            {
                data.MaxRating = new RatingInfo(after);
            }
            // The step rewards were summed into stat, on top of any amount stat already held, and
            // are paid here with one currency change each.
            data.ChangeCurrency(CurrencyEnum.Gold, stat.hardEloReward);
            data.ChangeCurrency(CurrencyEnum.Tags, stat.softEloReward);
        }

        /// <summary>
        /// Queues an item for the level-up pop-up, which opens when the player is back in the hangar.
        /// </summary>
        private static void AddLevelupInfo(string field, IRewardItem item)
        {
            if (Main.Instance == null)
            {
                return;
            }
            // Storing the list back through Set raises the field's change event; an existing list
            // is extended in place rather than replaced.
            var queued = Main.Instance.Data.Get<List<IRewardItem>>(field) ?? new List<IRewardItem>();
            queued.Add(item);
            Main.Instance.Data.Set(field, queued);
        }
    }
}
