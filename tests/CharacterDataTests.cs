/*
 * Tests CharacterData and the rules around it: saving and loading through prefs and JSON, damaged
 * saves, experience and levels, currencies and parts, rewards, weapon tokens, premium time, Elo
 * leagues and match results. Most tests build a tutorial character with NewPlayer, which loads the
 * data/ configuration through GameConfig without running the game. The save test instead starts in
 * the hangar and restarts with NextRun. Dispose puts the server clock back to now and clears the
 * character singleton and the data layer manager, since several tests move the clock or replace
 * the character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    /// <summary>
    /// The configuration of data/, handed to its receivers as the storage does.
    /// </summary>
    static class GameConfig
    {
        /// <summary>
        /// Every type in StuffHolder's assembly that carries RecieveFromAttribute and implements
        /// IDataReciever is created and handed the whole text of its file under data/. The second
        /// argument of Activator.CreateInstance also allows a non-public parameterless constructor.
        /// L.Load runs only after all receivers, reading StuffHolder.LocalizationData.
        /// </summary>
        public static void Load()
        {
            // The texts as InitState and StuffHolder.PostLoading load them.
            L.Init();
            StuffHolder.Init();
            // OrderBy on a bool sorts false first, so Base_stats.csv (key false) is read before
            // every other file (key true). LINQ's sort is stable, so the rest keep the order
            // GetTypes gave them.
            var receivers = typeof(StuffHolder).Assembly.GetTypes()
                .Select(t => new { Type = t, From = (RecieveFromAttribute)t.GetCustomAttributes(typeof(RecieveFromAttribute), false).FirstOrDefault() })
                .Where(o => o.From != null && typeof(IDataReciever).IsAssignableFrom(o.Type))
                .OrderBy(o => o.From.FileName != "Base_stats.csv");
            foreach (var r in receivers)
            {
                // A missing file makes ReadAllText throw, which fails every test that loads the
                // configuration.
                var text = File.ReadAllText(Path.Combine(TestData.Root, "data", r.From.FileName));
                ((IDataReciever)Activator.CreateInstance(r.Type, true)).Recieve(text);
            }
            L.Load(StuffHolder.LocalizationData);
        }
    }

    public class CharacterDataTests : HangarUiTest
    {
        public override void Dispose()
        {
            // The clock goes back to now because the premium test moves it three days ahead.
            ServerSettings.SetTime(DateTime.UtcNow);
            CharacterData.Instance = null;
            CharacterDataLayer.Manager = null;
            base.Dispose();
        }

        /// <summary>
        /// A new player without the game running: the tutorial character of data/.
        /// </summary>
        static CharacterData NewPlayer()
        {
            GameConfig.Load();
            // The manager is cleared before MakeTutorialData, so the character is built and
            // registered with no manager attached.
            CharacterDataLayer.Manager = null;
            CharacterData.MakeTutorialData();
            // The instance is registered with the data layer. AddRewardItem and ApplyCombatStats
            // in later tests go through CharacterDataLayer and are expected to change this same
            // object.
            CharacterDataLayer.SetCharacterData(CharacterData.Instance);
            return CharacterData.Instance;
        }

        [Fact]
        public void ACharacterSavedToPrefsIsLoadedBackEqualOnTheNextRun()
        {
            StartInHangar();

            var data = CharacterData.Instance;
            // This is the first rare primary weapon in the data. A token is put on it and it is
            // equipped, so equipment and tokens both take part in the round trip.
            var rifle = data.AddNewWeapon(StuffHolder.StuffWeapons.First(o => o.Slot == WeaponSlotEnum.Primary && o.Rarity == Rarity.Rare).Key);
            rifle.ActiveTokens = new List<int> { StuffHolder.StuffTokens[0].Id };
            data.ArmoryInfo.EquipWeapon(rifle);
            data.ChangeCurrency(CurrencyEnum.Gold, 125);
            data.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Uncommon, 2) { Amount = 3 });
            data.ChangeInventoryTokenAmount(new TokenInventoryItem(StuffHolder.StuffTokens[1].Id, 2));
            // This is enough experience for one level up plus 7, which is asserted below as level
            // 2 with Exp 7.
            data.ExpInfo.AddExp(StuffHolder.LevelingCharacter[1].Delta + 7);
            data.Info.Rating.Elo = 700;
            data.MaxRating = new RatingInfo(750);
            data.AddPremiumTime(TimeSpan.FromDays(3), false);
            data.TutorCompleteStage(TutorStatesEnum.Craft);
            data.IapsShowTime["starter_pack"] = 636000000000000000L;
            data.SpecialOfferInfo[7] = new OfferItemsInfo { ArmoreGroup = "recruit", WeaponId = rifle.StuffId };
            data.Quests.Add(new QuestItem());
            data.Quests[0].Load(StuffHolder.StuffTasks[0], 10);
            data.Quests[0].AddProgress(StuffHolder.StuffTasks[0].Type, 4);
            data.OpenChestCount = 2;
            data.ChestCount.GetReward(false);
            data.Skills.Add(new SkillItem(StuffHolder.Skills[0].Id) { Level = 2 });
            data.GetSkillGroup(DamageTypeEnum.Rifle).IsShowNotification = true;
            // NeedSave marks the data for saving. RunFor(1.1f) then lets the game advance 1.1
            // seconds, so the save has reached PlayerPrefs when it is read on the next line.
            CharacterDataLayer.Manager.NeedSave();
            RunFor(1.1f);
            // The prefs key is save_name, with _test appended while Options.IsServerTest is set.
            var saved = PlayerPrefs.GetString("save_name" + (Options.IsServerTest ? "_test" : string.Empty));
            var gold = data.GetCurrency(CurrencyEnum.Gold);

            // The next start on the same data folder, with another scramble key.
            NextRun();
            var loaded = CharacterData.Instance;

            Assert.NotSame(data, loaded);
            // The reloaded character must serialize to exactly the saved string. After that, each
            // piece is checked on its own.
            Assert.Equal(saved, loaded.GetFullStringJsonData());
            Assert.Equal(gold, loaded.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(2, (int)loaded.Info.Level);
            Assert.Equal(7, loaded.ExpInfo.Exp);
            Assert.Equal(rifle.StuffId, loaded.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary).StuffId);
            Assert.Equal(rifle.ActiveTokens, loaded.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary).ActiveTokens);
            Assert.Equal(3, loaded.GetInventoryItemsAmount(new InventoryItem(Rarity.Uncommon, 2)));
            Assert.Equal(2, loaded.GetInventoryTokenAmount(StuffHolder.StuffTokens[1].Id));
            Assert.True(loaded.IsPremiumPlayer);
            // The 4 units of quest progress must read back as 0.4, compared to three decimal
            // places.
            Assert.Equal(0.4, loaded.Quests[0].Progress, 3);
            Assert.Equal("recruit", loaded.SpecialOfferInfo[7].ArmoreGroup);
            Assert.Equal(2, loaded.Skills[0].Level);
            Assert.True(loaded.GetSkillGroup(DamageTypeEnum.Rifle).IsShowNotification);
        }

        [Fact]
        public void ASaveThatCannotBeReadOrHoldsAnUnknownWeaponLoadsWhatItCan()
        {
            var data = NewPlayer();
            var json = JSONNode.Parse(data.GetFullStringJsonData());
            // The first weapon's JSON is copied with stuffid 99999, an id the test takes to be
            // absent from the data, and appended to the saved weapons.
            var weapons = json["data"]["armoryinfo"]["weapons"].AsArray;
            var count = weapons.Count;
            var gone = data.ArmoryInfo.Weapons[0].GetJsonData();
            gone["stuffid"] = 99999;
            weapons.Add(gone);
            // Currency is replaced by an empty object, so the saved gold is lost.
            json["data"]["currency"] = new JSONObject();

            var loaded = CharacterData.Load(json);

            // The count is back to the original: the unknown weapon is dropped and the others are
            // kept.
            Assert.Equal(count, loaded.ArmoryInfo.Weapons.Count);
            Assert.DoesNotContain(loaded.ArmoryInfo.Weapons, o => o.StuffId == 99999);
            // Missing currency reads as 0 instead of failing the whole load.
            Assert.Equal(0, loaded.GetCurrency(CurrencyEnum.Gold));
        }

        [Fact]
        public void AFractionalRatingLoadsBackOnADeviceWritingDecimalCommas()
        {
            var data = NewPlayer();
            // de-DE writes 140.5 as 140,5. The round trip below can only give 140.5 if the save
            // does not write and parse the number by the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            data.Info.Rating.Elo = 140.5f;

            Assert.Equal(140.5f, (float)CharacterData.Load(JSONNode.Parse(data.GetFullStringJsonData())).Info.Rating.Elo);
        }

        [Fact]
        public void RemovingTheOnlyEquippedItemOfItsKindLeavesNoReplacement()
        {
            var inventory = NewPlayer().ArmoryInfo;

            // The tutorial melee weapon and its equipped armour are the only ones of their kind,
            // so RemoveItem has nothing to put in their place and gives null.
            Assert.Null(inventory.RemoveItem(inventory.GetEquippedWeapon(WeaponSlotEnum.Melee)));
            Assert.Null(inventory.RemoveItem(inventory.Armors.First(inventory.IsEquipedItem)));
        }

        [Fact]
        public void ExperienceGainsSeveralLevelsAtOnceWithOneSkillPointEachAndStopsAtTheMaximum()
        {
            var data = NewPlayer();
            var levels = StuffHolder.LevelingCharacter;

            // Adding the Deltas of entries 1 and 2 plus 5 takes the tutorial character from level
            // 1 to 3 with 5 left over. It also earns one free skill point per level, 2 in all.
            data.ExpInfo.AddExp(levels[1].Delta + levels[2].Delta + 5);
            Assert.Equal(3, (int)data.Info.Level);
            Assert.Equal(5, data.ExpInfo.Exp);
            Assert.Equal(2, data.FreeSkillPoint);

            // With the maximum level lowered to 4, a huge gain stops there. It adds one more level
            // and one point, and the bar reads full at 1.0.
            StuffHolder.Stats.MaxLevelCharacter = 4;
            data.ExpInfo.AddExp(1000000);
            Assert.Equal(4, (int)data.Info.Level);
            Assert.Equal(1.0, data.ExpInfo.ExpProgress);
            Assert.Equal(3, data.FreeSkillPoint);
        }

        [Fact]
        public void ALevelWithoutAnExpIntervalGainsNothing()
        {
            int level = 1;
            var exp = new ExpContainer();
            // Config gets a fixed 30, a getter and setter over the local level, null and two
            // default ExpInterval objects. With these intervals, adding 50 must leave the level at
            // 1.
            exp.Config(() => 30, () => level, l => level = l, null, new List<IExpInterval> { new ExpInterval(), new ExpInterval() });

            exp.AddExp(50);

            Assert.Equal(1, level);
        }

        [Fact]
        public void CurrencyAndPartsAreSpentAndAMissingCurrencyCountsAsZero()
        {
            var data = NewPlayer();
            var gold = data.GetCurrency(CurrencyEnum.Gold);

            // Spending 10 more gold than the character holds leaves the balance at -10. The assert
            // shows that ChangeCurrency does not stop at zero.
            data.ChangeCurrency(CurrencyEnum.Gold, -gold - 10);
            // For common parts of kind 1, adding 5 and then 3 removed leaves 2. One rare part is
            // also added, so the total without arguments is 3, and common kind 2, never added,
            // reads 0.
            data.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, 1) { Amount = 5 });
            data.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, 1) { Amount = -3 });
            data.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Rare, 1) { Amount = 1 });

            Assert.Equal(-10, data.GetCurrency(CurrencyEnum.Gold));
            // Real was never given to the tutorial character, so reading it gives 0 instead of
            // failing.
            Assert.Equal(0, data.GetCurrency(CurrencyEnum.Real));
            Assert.Equal(2, data.GetInventoryItemsAmount(new InventoryItem(Rarity.Common, 1)));
            Assert.Equal(0, data.GetInventoryItemsAmount(new InventoryItem(Rarity.Common, 2)));
            Assert.Equal(3, data.GetInventoryItemsAmount());
        }

        [Fact]
        public void RewardsAreGrantedByKind()
        {
            var data = NewPlayer();
            var token = StuffHolder.StuffTokens[0];
            var weapon = StuffHolder.StuffWeapons.First(o => o.Slot == WeaponSlotEnum.Primary);
            var weapons = data.ArmoryInfo.Weapons.Count;
            var tags = data.GetCurrency(CurrencyEnum.Tags);

            CharacterDataLayer.AddRewardItem(new CurrencyItem(CurrencyEnum.Tags, 40));
            CharacterDataLayer.AddRewardItem(new TokenInventoryItem(token.Id, 1));
            // Two rewards of the same token add up: 1 + 2 = 3.
            CharacterDataLayer.AddRewardItem(new TokenInventoryItem(token.Id, 2));
            // A weapon definition passed straight in becomes a new weapon at the end of the
            // armory.
            CharacterDataLayer.AddRewardItem(weapon);
            // A PremiumItem with Amount 1 is enough to make the player premium.
            CharacterDataLayer.AddRewardItem(new PremiumItem { Amount = 1 });

            Assert.Equal(tags + 40, data.GetCurrency(CurrencyEnum.Tags));
            Assert.Equal(3, data.GetInventoryTokenAmount(token.Id));
            Assert.Equal(weapons + 1, data.ArmoryInfo.Weapons.Count);
            Assert.Equal(weapon.StuffId, data.ArmoryInfo.Weapons.Last().StuffId);
            Assert.True(data.IsPremiumPlayer);
        }

        [Fact]
        public void TokensChangeAWeaponByTheirShareOrValue()
        {
            var data = NewPlayer();
            var weapon = data.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary);
            var damage = StuffHolder.StuffTokens.First(o => o.PrimaryEffect.type == EquipPropsEnum.Dmg);
            var critical = StuffHolder.StuffTokens.First(o => o.PrimaryEffect.type == EquipPropsEnum.CriticalChance);
            var none = new List<StuffWeaponToken>();

            var dmg = weapon.GetWeaponValue(EquipPropsEnum.Dmg, none);
            // The damage token scales the weapon's damage: a base of dmg and a token value v give
            // dmg * (1 + v). For example, 100 with 0.1 gives 110.
            Assert.Equal(dmg * (1 + damage.PrimaryEffect.value), weapon.GetWeaponValue(EquipPropsEnum.Dmg, new List<StuffWeaponToken> { damage }), 3);
            // Critical chance, unlike damage, comes out as the token's value alone.
            Assert.Equal(critical.PrimaryEffect.value, weapon.GetWeaponValue(EquipPropsEnum.CriticalChance, new List<StuffWeaponToken> { critical }), 3);

            // Once the token id is in ActiveTokens, GetWeaponPropsFull applies it without a list
            // being passed, and AvailableToken lists it.
            weapon.ActiveTokens.Add(damage.Id);
            Assert.Equal(dmg * (1 + damage.PrimaryEffect.value), weapon.GetWeaponPropsFull()[EquipPropsEnum.Dmg], 3);
            Assert.Contains(damage, weapon.AvailableToken);
        }

        [Fact]
        public void PremiumTimeExtendsWhileActiveAndRestartsFromTheServerClockOnceOver()
        {
            var data = NewPlayer();

            // Two one-day grants while premium is active add up to about 48 hours. The range
            // allows for time passing during the test.
            data.AddPremiumTime(TimeSpan.FromDays(1), false);
            data.AddPremiumTime(TimeSpan.FromDays(1), false);
            Assert.InRange(data.PremiumElapsed.TotalHours, 47.9, 48);

            // Moving the server clock three days ahead ends the 48 hours, so premium is off and
            // the remaining time reads zero, not a negative span.
            ServerSettings.SetTime(DateTime.UtcNow.AddDays(3));
            Assert.False(data.IsPremiumPlayer);
            Assert.Equal(TimeSpan.Zero, data.PremiumElapsed);

            // A grant after expiry counts from the moved clock: about 24 hours, not added to the
            // old period.
            data.AddPremiumTime(TimeSpan.FromDays(1), false);
            Assert.InRange(data.PremiumElapsed.TotalHours, 23.9, 24);
        }

        [Fact]
        public void EloPlacesTheRatingInLeaguesAndDivisions()
        {
            // An Elo of 700 falls in league 1, division 0, whose interval runs from 600 to 750.
            var rating = new RatingInfo(700);

            Assert.Equal(1, rating.League);
            Assert.Equal(0, rating.Division);
            Assert.Equal(600, rating.CurrentInterval.Min);
            Assert.Equal(750, rating.CurrentInterval.Max);
            // 8999 is in league 5, and 8900 already has no Next step.
            Assert.Equal(5, new RatingInfo(8999).League);
            Assert.Null(new RatingInfo(8900).Next);
        }

        [Fact]
        public void ARatedWinRaisesEloAndPaysEachNewStepOnce()
        {
            var data = NewPlayer();
            data.Info.Rating.Elo = 140;
            var reward = StuffHolder.EloRewards.First(o => o.Index == 1);
            var tags = data.GetCurrency(CurrencyEnum.Tags);

            // A win and a loss at room Elo 140 come first, then a second win at the Elo the player
            // has reached by then.
            var win = CharacterDataLayer.ApplyCombatStats(Match(GameTypeEnum.RatingDeathmatch, 1, 140));
            var loss = CharacterDataLayer.ApplyCombatStats(Match(GameTypeEnum.RatingDeathmatch, 3, 140));
            var winAgain = CharacterDataLayer.ApplyCombatStats(Match(GameTypeEnum.RatingDeathmatch, 1, data.Info.Rating.Elo));

            // First place against a room of equal Elo gives +16.
            Assert.Equal(16f, win.eloStat.Value, 3);
            Assert.True(loss.eloStat.Value < 0);
            // The step reward with Index 1 is paid on the first win only. The second win pays 0,
            // and the Tags balance rises by that one reward alone.
            Assert.Equal(reward.SoftReward, win.softEloReward);
            Assert.Equal(0, winAgain.softEloReward);
            Assert.Equal(tags + reward.SoftReward, data.GetCurrency(CurrencyEnum.Tags));
            // The winner of the first match gets 4 chest keys.
            Assert.Equal(4, win.localPlayer.chestKeyCount);
            // All three matches count toward the season, rated wins and the loss alike.
            Assert.Equal(3, data.Season.GameCount);
        }

        [Fact]
        public void AMatchGivesExperienceForItsActionsWithinTheMatchCapAndNoElo()
        {
            var data = NewPlayer();
            // This is the first action type in the data that gives experience.
            var type = StuffHolder.Stats.ExpRewardsPlayer.First(o => o.Value > 0);
            var stat = Match(GameTypeEnum.Deathmatch, 1, 0);
            // The action is added with 1000000, far beyond one match's cap, so the experience must
            // be cut to MaxExpPerMatchCharacter.
            stat.actions.AddAction(type.Key, -1, 1000000);

            CharacterDataLayer.ApplyCombatStats(stat);

            Assert.Equal(StuffHolder.Stats.MaxExpPerMatchCharacter, stat.characterStat.Experience);
            // A plain Deathmatch is not rated, so the tutorial Elo of 0 stays unchanged.
            Assert.False(stat.eloStat.IsRating);
            Assert.Equal(0f, (float)data.Info.Rating.Elo);
        }

        /// <summary>
        /// Builds a three-player result with nicknames p1 to p3 and makes the player at the 1-based
        /// position place the local player; place 3, for example, makes p3 local. A place outside 1
        /// to 3 leaves localPlayer unset.
        /// </summary>
        static EndGameStat Match(GameTypeEnum gameType, int place, float roomElo)
        {
            var stat = new EndGameStat { gameType = gameType, roomElo = roomElo, actions = new ActionsTracker(), players = new List<EndGamePlayerStat>() };
            for (int i = 1; i <= 3; i++)
            {
                var player = new EndGamePlayerStat { nickname = "p" + i };
                stat.players.Add(player);
                if (i == place)
                {
                    stat.localPlayer = player;
                }
            }
            return stat;
        }
    }
}
