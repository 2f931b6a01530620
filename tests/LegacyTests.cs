/*
 * Tests how older save formats are read and turned into the current CharacterData: a
 * first-generation save from the Old namespace, a later JSON save from the BA namespace, and a
 * full game start on a stored save. LoadConfig brings up the backend and the stuff tables that the
 * conversions read, so conversion tests call it first. MakeOldCharacter builds a known old
 * character, BaSave builds later-format JSON text, and StartWithSave boots Main on a given save
 * and collects the message boxes shown. Further tests pin the id-to-key tables, old leveling and
 * Elo limits, culture-independent XML numbers, the perk wire string and the scrambled value types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Xunit;
using Old = DalriVex.FlatArmy;
using BA = DalriVex.FlatArmyBA.Character;
using New = DalriVex.FlatArmy2.Character;

namespace DalriVex.Tests
{
    public class LegacyTests : GameTest
    {
        /// <summary>
        /// LoadDataState's steps, as StuffDataTests does them: the conversion reads StuffHolder.
        /// </summary>
        void LoadConfig()
        {
            // A "Main" object holding an IapManager exists before anything else is initialised.
            new GameObject("Main").AddComponent<IapManager>();
            WebClient.Init();
            L.Init();
            StartBackend();
            StuffHolder.Init();
            StuffHolder.UpdateStorage();
            // The storage load finishes asynchronously. RunUntil advances the engine until it is
            // done, and PostLoading must come after that.
            Assert.True(RunUntil(() => SGStorage.Instance.IsDone));
            StuffHolder.PostLoading();
        }

        /// <summary>
        /// Reads an integer from the Stats table's "Character" section, such as "Start gold" or
        /// "Start tags".
        /// </summary>
        static int Stat(string key)
        {
            return StuffHolder.Stats.GetInt("Character", key);
        }

        /// <summary>
        /// A first-generation character as the old game made one (MakeTutorialData, then play).
        /// </summary>
        static Old.CharacterData MakeOldCharacter()
        {
            // The current-format singleton is replaced with a fresh instance before the old
            // tutorial character is made.
            New.CharacterData.Instance = new New.CharacterData();
            Old.CharacterData.MakeTutorialData();
            var old = Old.CharacterData.Instance;
            old.Id = 4242;
            old.Nickname = "Veteran";
            old.Level = 7;
            old.SetExp(1234);
            old.AddElo(1900f);
            // Read back, the weapons list is frag_grenade then rifle2, and rifle2 carries 2
            // upgrades. After conversion it is at least level 5.
            old.ArmoryInfo.Add(new Old.WeaponItem(11, 5, 0.5f, 0.5f, 0.5f, 2));
            old.ArmoryInfo.Add(new Old.ArmorItem(17, 2, 0.3f, 0));
            // Two stacks of 3 and 2. Conversion yields one part per stack, so 2 parts in total.
            old.ChangeInventoryItemsAmount(new Old.InventoryItem(Rarity.Rare, 0, 1) { Amount = 3 });
            old.ChangeInventoryItemsAmount(new Old.InventoryItem(Rarity.Uncommon, 1, 2) { Amount = 2 });
            // Gold is added on top of the start grant; the read-back test expects Start gold +
            // 5000.
            old.ChangeCurrency(CurrencyEnum.Gold, 5000);
            old.AddPerk(new Old.PerkInfo(3, 2));
            return old;
        }

        /// <summary>
        /// Only elo, the currency object and the premium end time vary. The rest is fixed: tutorial
        /// stage 3, level 5, pid "77", 12 games, and a server warning score of 3 against 1 local
        /// warning.
        /// </summary>
        static string BaSave(float elo, string currency, string premiumEnd)
        {
            return "{\"data\":{\"tutorialstage\":3,\"created\":\"2016-05-01 10:00:00\",\"localwarnings\":1,"
                + "\"profile\":{\"games\":12,\"kills\":40},"
                + "\"armoryinfo\":{\"armors\":[{\"stuffid\":17}],\"weaponsdict\":{\"a\":{\"stuffid\":1}}},"
                + "\"currency\":" + currency + ",\"premiumendtime\":\"" + premiumEnd + "\"},"
                + "\"info\":{\"pid\":\"77\",\"device_id\":\"pw\",\"nickname\":\"Old\",\"level\":5,\"rating\":" + elo + ",\"warning_score\":3}}";
        }

        /// <summary>
        /// An instant relative to ServerSettings.UtcNow, in the round-trip "o" format.
        /// </summary>
        static string In(TimeSpan span)
        {
            return (ServerSettings.UtcNow + span).ToString("o");
        }

        #region Jobs

        [Fact]
        public void FirstGenerationSaveIsWrittenReadBackAndConverted()
        {
            LoadConfig();
            // The save is written with key 17 and read back with key 99, so reading must not
            // depend on the key in effect at write time.
            ServerSettings.secretKey = 17;
            var text = MakeOldCharacter().SerializeToString();

            // The next launch scrambles with another key (Main sets a random one each start).
            ServerSettings.secretKey = 99;
            var back = Old.CharacterData.Load(text);

            Assert.Equal(4242, back.Id);
            Assert.Equal("Veteran", back.Nickname);
            Assert.Equal(7, back.Level);
            Assert.Equal(1234, back.Exp);
            Assert.Equal(1900f, back.Rating.Elo.Value);
            Assert.Equal(Stat("Start gold") + 5000, back.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(new[] { "frag_grenade", "rifle2" }, back.ArmoryInfo.Weapons.Select(o => o.StuffKey));
            Assert.Equal(2, back.ArmoryInfo.Weapons[1].Upgrades);
            Assert.Equal("body2", back.ArmoryInfo.Armors.Single().StuffKey);
            Assert.Equal(3, back.GetInventoryItemsAmount(new Old.InventoryItem(Rarity.Rare, 0, 1)));
            Assert.Equal(2, back.GetPerkLevel(Old.PerkInfo.GetPerkTypeById(3)));

            // Conversion of the read-back character, not the original.
            var next = back.GetConvertedData();

            Assert.True(next.ConvertedAccount);
            Assert.Equal("Veteran", next.Info.Nickname);
            Assert.Equal("4242", next.Info.pid);
            // Six free skill points at level 7; the JSON test below expects four at level 5.
            Assert.Equal(6, next.FreeSkillPoint);
            // Elo 1900 is the fourth league: 700 gold and 10000 tags, then the old gold (at most
            // 4000) and the start grant.
            Assert.Equal(700 + 4000 + Stat("Start gold"), next.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(10000 + Stat("Start tags"), next.GetCurrency(CurrencyEnum.Tags));
            // Old items by key, at least at the free upgrade level; the empty slots get uncommon
            // items at the player's level.
            var minLevel = StuffHolder.Stats.GetInt("Character", "MaxFreeLevelUpgrades", 3);
            // Keyed by stuff key with the integer level; ToDictionary would throw on a duplicate
            // key.
            var weapons = next.ArmoryInfo.Weapons.ToDictionary(o => o.StuffWeapon.Key, o => (int)o.Level);
            Assert.Equal(Math.Max(minLevel, 5), weapons["rifle2"]);
            Assert.Equal(Math.Max(minLevel, 1), weapons["frag_grenade"]);
            // The empty melee slot is filled by the first uncommon melee weapon in StuffWeapons,
            // at the player's level 7.
            Assert.Equal(7, weapons[StuffHolder.StuffWeapons.First(o => o.DamageType == DamageTypeEnum.Melee && o.Rarity == Rarity.Uncommon).Key]);
            // Two converted weapons plus the one filler; no other slot is filled.
            Assert.Equal(3, weapons.Count);
            var armors = next.ArmoryInfo.Armors.ToDictionary(o => o.StuffArmor.Slot, o => o);
            Assert.Equal("body2", armors[ArmorSlotEnum.Body].StuffArmor.Key);
            Assert.Equal(Math.Max(minLevel, 2), (int)armors[ArmorSlotEnum.Body].Level);
            Assert.Equal(Rarity.Uncommon, armors[ArmorSlotEnum.Headgear].StuffArmor.Rarity);
            Assert.Equal(Rarity.Uncommon, armors[ArmorSlotEnum.Legs].StuffArmor.Rarity);
            // One random part per old stack, whatever its amount.
            Assert.Equal(new[] { Rarity.Rare, Rarity.Uncommon }, next.InventoryItems.Select(o => o.Rarity).OrderByDescending(o => o));
            // The total is 2 although the stacks held 3 and 2 items.
            Assert.Equal(2, next.GetInventoryItemsAmount());
        }

        [Fact]
        public void LaterJsonSaveIsConverted()
        {
            LoadConfig();
            // Elo 1300, 120 gold and 30 tags, with premium ending two days from now.
            var old = BA.CharacterData.Load(JSONNode.Parse(BaSave(1300f, "{\"Gold\":120,\"Tags\":30}", In(TimeSpan.FromDays(2)))));
            // Three warnings on the server, one seen: the message is due until marked seen.
            Assert.True(old.NeedShowCheaterMessage);
            // Assigning true marks the message as seen, so the getter reads false afterwards.
            old.NeedShowCheaterMessage = true;
            Assert.False(old.NeedShowCheaterMessage);

            var next = old.ConvertToNewData();

            // Stage 3 in the save becomes 8 after conversion.
            Assert.Equal(8, next.TutorialStage);
            Assert.Equal(4, next.FreeSkillPoint);
            Assert.Equal("77", next.Info.pid);
            Assert.Equal(12, next.Profile.games);
            Assert.Equal(1300f, next.MaxRating.Elo.Value);
            // Elo 1300 is the third league: 500 gold and 10000 tags, plus the old balances.
            Assert.Equal(620, next.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(10030, next.GetCurrency(CurrencyEnum.Tags));
            // A premium end two days ahead leaves between 47.9 and 48 hours, allowing for the time
            // the test takes.
            Assert.InRange(next.PremiumElapsed.TotalHours, 47.9, 48.0);
            Assert.Equal(new[] { "rifle1" }, next.ArmoryInfo.Weapons.Select(o => o.StuffWeapon.Key));
            Assert.Equal(new[] { "body2" }, next.ArmoryInfo.Armors.Select(o => o.StuffArmor.Key));
            // Every uncommon token, in StuffTokens order, with an amount of 1 each.
            Assert.Equal(StuffHolder.StuffTokens.Where(o => o.Rarity == Rarity.Uncommon).Select(o => o.Id), next.TokenItems.Select(o => o.Id));
            Assert.All(next.TokenItems, o => Assert.Equal(1, (int)o.Amount));
        }

        /// <summary>
        /// Starts the game as the host does on a data folder whose save key holds the given text;
        /// the message boxes shown are collected.
        /// </summary>
        List<string> StartWithSave(string saveText)
        {
            // The engine loop is reset and the data path set before the save is written, so Main
            // starts from this save alone.
            EngineLoop.Reset();
            Application.persistentDataPath = DataPath;
            Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
            // The text goes under "save_name", the key that the last assert of
            // AccountLoadConvertsAnOlderSave reads back.
            SGPlayerPrefs.SetString("save_name", saveText);
            PlayerPrefs.Save();
            // Clearing the instance means Main has to load a character from the stored save.
            New.CharacterData.Instance = null;
            var shown = new List<string>();
            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();
            // The handler is added right after Main is created, so message boxes shown later
            // during loading are collected.
            DalriVex.FlatArmy2.Main.Instance.Data.EventManager.AddEvent(MessageBox.Events.MessageBoxShow, e => shown.Add(((MessageContent)e.Args[0]).Id));
            return shown;
        }

        [Fact]
        public void AccountLoadConvertsAnOlderSave()
        {
            LoadConfig();
            var saveText = MakeOldCharacter().SerializeToString();

            StartWithSave(saveText);

            // The converted account has no credentials yet: it goes to the registration, and the
            // hangar's notice window finds the old save under its key.
            Assert.True(RunUntil(() => DalriVex.FlatArmy2.Main.Instance.StateMachine.StateName == "RegistrationState", 30));
            Assert.Equal("Veteran", DalriVex.FlatArmy2.Main.Instance.Data.Get<Old.CharacterData>(ConvertAccountInfoWindow.dataname).Nickname);
            Assert.True(New.CharacterData.Instance.ConvertedAccount);
            Assert.Equal("4242", New.CharacterData.Instance.Info.pid);
            // It is kept in the current format.
            RunFor(2f);
            Assert.Equal("4242", New.CharacterData.Load(JSONNode.Parse(SGPlayerPrefs.GetString("save_name"))).Info.pid);
        }

        #endregion

        #region Conversion rules

        [Fact]
        public void AnOlderSaveThatCannotBeConvertedShowsTheMessage()
        {
            StartBackend();
            // This text is not a valid save of either kind. Startup shows
            // LegacyAccountFailConvertData and stores nothing under the notice window's key.
            var shown = StartWithSave("bm90IGEgc2F2ZQ==");

            Assert.True(RunUntil(() => shown.Count > 0, 30));
            Assert.Equal(MessageBox.Ids.LegacyAccountFailConvertData, shown[0]);
            Assert.Null(DalriVex.FlatArmy2.Main.Instance.Data.Get(ConvertAccountInfoWindow.dataname));
        }

        /// <summary>
        /// Negative ids have entries too, and an id with no entry gives an empty key.
        /// </summary>
        [Theory]
        [InlineData(1, "melee1")]
        [InlineData(10, "rifle1")]
        [InlineData(43, "melee_premium_1")]
        [InlineData(-10, "frag_grenade")]
        [InlineData(59, "")]
        public void FirstGenerationWeaponIdsMapToKeys(int id, string key)
        {
            Assert.Equal(key, new Old.WeaponItem(id, 1, 0, 0, 0, 0).StuffKey);
        }

        /// <summary>
        /// Id 60 has no first-generation key but does map to head26 in the later table.
        /// </summary>
        [Theory]
        [InlineData(16, "body1", "body1")]
        [InlineData(46, "head16", "head16")]
        [InlineData(60, "", "head26")]
        public void ArmourIdsMapToKeys(int id, string firstGeneration, string later)
        {
            Assert.Equal(firstGeneration, new Old.ArmorItem(id, 1, 0, 0).StuffKey);
            Assert.Equal(later, new BA.Inventory.ArmorItem(id).Key);
        }

        #endregion

        #region First-generation rules

        [Fact]
        public void ExperienceLevelsUpAndEloIsClamped()
        {
            LoadConfig();
            var old = MakeOldCharacter();
            old.Level = 1;
            old.SetExp(0);

            // Caps: 1000 to level 2, 2000 to level 3, 4000 to level 4.
            old.AddExp(3500);
            Assert.Equal(3, old.Level);
            Assert.Equal(500, old.Exp);
            Assert.Equal(500 / 4000f, old.LevelProgress);

            // At the last level in LevelingCharacter, experience stops at the current cap instead
            // of levelling further.
            var maxLevel = StuffHolder.LevelingCharacter.Last().Level;
            old.Level = maxLevel;
            old.AddExp(1000000);
            Assert.Equal(maxLevel, old.Level);
            Assert.Equal(old.CurExpCap, old.Exp);

            // Elo is clamped to the range 0 to 8999 in both directions.
            old.AddElo(-5000f);
            Assert.Equal(0f, old.Rating.Elo.Value);
            old.AddElo(20000f);
            Assert.Equal(8999f, old.Rating.Elo.Value);
        }

        [Fact]
        public void AccountXmlNumbersReadWithADotUnderACommaLocale()
        {
            StuffHolder.Init();
            // The character is created through its non-public constructor, with no tutorial data.
            var old = (Old.CharacterData)Activator.CreateInstance(typeof(Old.CharacterData), true);
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml("<info version=\"1.5\"><warnings_score>2.5</warnings_score><device_id>d</device_id><device_name>n</device_name><uid>u</uid><pwd>p</pwd></info>");
            // de-DE uses a comma as its decimal mark, so "2.5" must be parsed independently of the
            // current culture to give 2.5.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");

            old.ReadParams(xml.DocumentElement);

            Assert.Equal(2.5f, old.Warnings);
            Assert.Equal(2.5f, Old.Extentions.GetChildFloat(xml.DocumentElement, "warnings_score"));
            Assert.Equal(1.5f, Old.Extentions.GetAttrFloat(xml.DocumentElement, "version"));
        }

        [Fact]
        public void PerksTravelAsAPhotonString()
        {
            // A two-perk stub table: the expected powers for perk 3 at level 2 are 0.2 and 0.08,
            // from its values 10 and 4.
            Old.StuffManager.Instance.Perks = new List<Old.StuffPerk>
            {
                new Old.StuffPerk { Id = 3, Value1 = 10f, Value2 = 4f, MaxPerkLevel = 5 },
                new Old.StuffPerk { Id = 5, Value1 = 20f, Value2 = 0f, MaxPerkLevel = 3 }
            };

            var text = Old.PerkInfo.SerializePerksPhoton(new List<Old.PerkInfo> { new Old.PerkInfo(3, 2), new Old.PerkInfo(5, 1) });
            var perks = Old.PerkInfo.DeSerializePerksPhoton(text);
            var broken = Old.PerkInfo.DeSerializePerksPhoton("3:2;x:1;5:1");

            Assert.Equal("3:2;5:1", text);
            // Keys are flag values, 1 shifted left by the perk id.
            Assert.Equal(new[] { (Old.PerkTypeEnum)(1L << 3), (Old.PerkTypeEnum)(1L << 5) }, perks.Keys);
            Assert.Equal(0.2f, perks[(Old.PerkTypeEnum)(1L << 3)].Power1, 4);
            Assert.Equal(0.08f, perks[(Old.PerkTypeEnum)(1L << 3)].Power2, 4);
            // Parsing stops at the first bad part.
            Assert.Equal(new[] { (Old.PerkTypeEnum)(1L << 3) }, broken.Keys);
        }

        [Fact]
        public void ScrambledValuesReadBackAndFloatsKeepFiveDecimals()
        {
            // A float is cut to five decimals, not rounded: 1.234567 reads back as 1.23456.
            ServerSettings.secretKey = 0x5A;
            Old.ProtectedInt number = 1234;
            Old.ProtectedFloat fraction = 1.234567f;

            Assert.Equal(1234, number.Value);
            Assert.Equal(1.23456f, fraction.Value, 5);
            // A null ProtectedInt converts to 0.
            Assert.Equal(0, (int)(Old.ProtectedInt)null);
        }

        #endregion
    }
}
