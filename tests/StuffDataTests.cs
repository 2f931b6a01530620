/*
 * Tests that the game configuration loads through StuffHolder and SGStorage, and that single
 * tables parse as expected. The first three tests run LoadConfig against a local backend, or
 * against the cache once the backend is stopped, and check the resulting weapons, maps, sales,
 * stats and texts. The other tests skip the storage: they call StuffHolder.Init, pass CSV text
 * straight to a receiver's Recieve, and read the parsed values back from StuffHolder's static
 * members. The state is shared, so Init must run before any table is received. Parse problems
 * appear as lines in Log rather than as exceptions, except where a test expects a throw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DalriVex.Backend;
using DalriVex.Center;
using DalriVex.Center.Storage;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class StuffDataTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so these objects are created again before
        /// each one.
        /// </summary>
        public StuffDataTests()
        {
            // What Main.Awake and InitState start before LoadDataState loads the configuration.
            new GameObject("Main").AddComponent<IapManager>();
            WebClient.Init();
            L.Init();
        }

        /// <summary>
        /// LoadDataState's steps: Init, UpdateStorage, wait for the storage, PostLoading.
        /// </summary>
        static SGStorage LoadConfig()
        {
            StuffHolder.Init();
            StuffHolder.UpdateStorage();
            // The storage loads asynchronously, so the test pumps frames until IsDone; asserting
            // RunUntil's result makes a stalled load fail here instead of going on with partial
            // data.
            Assert.True(RunUntil(() => SGStorage.Instance.IsDone));
            var storage = SGStorage.Instance;
            // The failure message joins each failing container's file name and exception message
            // with "; ", so a broken table is named in the report.
            Assert.False(storage.HasErrors, string.Join("; ", storage.Containers.Where(o => o.Exception != null).Select(o => o.FileName + ": " + o.Exception.Message)));
            // PostLoading only runs after every container is done and free of errors.
            StuffHolder.PostLoading();
            return storage;
        }

        [Fact]
        public void TheConfigComesFromTheBackendAndThenFromTheCacheWhenItIsDown()
        {
            StartBackend();

            var storage = LoadConfig();

            // The first load reaches the live backend, so nothing comes from the local copy.
            Assert.False(storage.IsLoadedLocally);
            Assert.Equal(22, storage.Containers.Count);
            Assert.Equal(1f, storage.Progress);
            // The weapon keys are kept in order so the reload from the cache can be compared
            // against them.
            var weapons = StuffHolder.StuffWeapons.Select(o => o.Key).ToList();
            // Each basic damage type needs at least one weapon that is not exclusive.
            foreach (var type in new[] { DamageTypeEnum.Rifle, DamageTypeEnum.Shotgun, DamageTypeEnum.Sniper, DamageTypeEnum.Launcher, DamageTypeEnum.Melee })
            {
                Assert.Contains(StuffHolder.StuffWeapons, o => o.DamageType == type && !o.Exclusive);
            }
            Assert.DoesNotContain(Log, l => l.Contains("items not recived"));
            Assert.Equal(WeaponSlotEnum.Melee, StuffHolder.StuffWeapons.First(o => o.Key == "melee1").Slot);
            // Single also checks that exactly one frag grenade exists.
            Assert.Equal(WeaponSlotEnum.Grenade, StuffHolder.StuffWeapons.Single(o => o.Key == "frag_grenade").Slot);
            // Base_stats.csv reaches its receiver before Weapon_stats.csv reads the explosion radius.
            Assert.Equal(2.5f, StuffHolder.StuffWeapons.First(o => o.Key == "launcher1").Properties.ExplosionZone);
            Assert.Equal(9, StuffHolder.StuffArmor.Count);
            Assert.Equal(new[] { "random", "tutorial_level", "u4_city", "u1_arena", "u2_base" }, StuffHolder.Maps.Select(o => o.Key));
            // RankedLevel is read from the loaded tables; with the test data it is 5.
            Assert.Equal(5, StuffHolder.RankedLevel());
            Assert.Equal(TimeSpan.FromHours(4), StuffHolder.Stats.FreeChestInterval);
            Assert.Equal(new[] { "gold_100", "gold_550", "starter_pack" }, StuffHolder.Sales.Where(o => o.Currency == CurrencyEnum.Real).Select(o => o.Key));
            Assert.True(StuffHolder.Sales.Single(o => o.Key == "starter_pack").IsStarterPack);
            Assert.Equal("Rifle Mk I", StuffHolder.StuffWeapons.First(o => o.Key == "rifle1").DisplayName);
            Assert.Equal("Privacy policy", StuffHolder.PrivacyPolicy[0]);
            Assert.Equal(2, StuffHolder.TermsOfUse.Length);

            // With the backend stopped, the second load can only use the copies the first load
            // saved, which is why IsLoadedLocally flips and the weapon keys must match in the same
            // order.
            Backend.Stop();
            storage = LoadConfig();

            Assert.True(storage.IsLoadedLocally);
            Assert.Equal(weapons, StuffHolder.StuffWeapons.Select(o => o.Key));
            Assert.Equal(16, StuffHolder.Sales.Count);
            Assert.Equal("Rifle Mk I", StuffHolder.StuffWeapons.First(o => o.Key == "rifle1").DisplayName);
        }

        [Fact]
        public void OnlyAFileChangedOnTheServerIsFetchedAgain()
        {
            // The backend serves a private copy of the data folder so that one file can be changed
            // between loads.
            var folder = Path.Combine(DataPath, "server-data");
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(Path.Combine(TestData.Root, "data"), "*.csv"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            Backend = BackendServer.Start(0, folder);
            // The game gets the server's URL through this variable; the URL is read back from the
            // started server.
            Environment.SetEnvironmentVariable("GAME_BACKEND_URL", Backend.Url);
            // The first load fills the cache with every table.
            LoadConfig();
            // Bots.csv is replaced on the server by a two-row table after it has been cached.
            File.WriteAllText(Path.Combine(folder, "Bots.csv"), "DifficultyMinimum,0.4\nDifficultyMaximum,0.9\n");

            var storage = LoadConfig();

            var bots = storage.Containers.Single(o => o.FileName == "Bots.csv");
            // Only the changed file is reported outdated; every other container stays Actual, so
            // only Bots.csv is fetched again.
            Assert.Equal(MetadataStatus.Outdated, bots.MetadataStatus);
            Assert.All(storage.Containers.Where(o => o != bots), o => Assert.Equal(MetadataStatus.Actual, o.MetadataStatus));
            Assert.Equal(0.4f, StuffHolder.BotConfig.BotDifficulty.Min);
            // The new values reach both the typed BotDifficulty range and the raw indexer.
            Assert.Equal(0.9f, StuffHolder.BotConfig["DifficultyMaximum"]);
        }

        [Fact]
        public void TheLanguageSetIsTheOneStuffHolderAndTheTextsRead()
        {
            StartBackend();
            // Registers a Russian privacy policy asset; its CRLF-separated lines become the two
            // entries checked later.
            Resources.Register("Text/PrivacyPolicy/russian", new TextAsset("Политика\r\nконфиденциальности\r\n") { name = "russian" });
            LoadConfig();
            Options.SetLanguage(Options.LanguageEnum.English);
            Assert.Equal("english", L.Localization.CurrentLanguage);

            Options.SetLanguage(Options.LanguageEnum.Russian);

            Assert.Equal("russian", L.Localization.CurrentLanguage);
            Assert.Equal("ИГРАТЬ", L._("play"));
            // The argument 10 is formatted into the Russian template.
            Assert.Equal("10 золота", L._("hard_value", 10));
            // A text the language lacks keeps its English one.
            Assert.Equal("Move to the right.", L._("tutorial_combat_20"));
            Assert.Equal(new[] { "Политика", "конфиденциальности" }, StuffHolder.PrivacyPolicy);
            // No Russian terms asset is registered, so the terms stay English.
            Assert.Equal("Terms of use", StuffHolder.TermsOfUse[0]);
            // The choice is stored under "Language" as the enum's integer value.
            Assert.Equal((int)Options.LanguageEnum.Russian, SGPlayerPrefs.GetInt("Language", 0));

            // Loading the configuration again (InitState after a long pause) keeps the language set.
            LoadConfig();
            Assert.Equal("russian", L.Localization.CurrentLanguage);
            Assert.Equal("ИГРАТЬ", L._("play"));
            // Switching back restores both the English strings and the English policy lines.
            Options.SetLanguage(Options.LanguageEnum.English);
            Assert.Equal("PLAY", L._("play"));
            Assert.Equal("Privacy policy", StuffHolder.PrivacyPolicy[0]);
        }

        [Fact]
        public void QuotedCellsKeepTheirCommasQuotesAndLineBreaks()
        {
            StuffHolder.Init();

            // The msg cell is quoted, so its comma, doubled quotes and CRLF stay in the value. Its
            // Russian cell is empty, the blank line is skipped, the row with an empty key is
            // dropped, and "last" ends with a bare LF. English therefore holds exactly two keys.
            new RLocalizationMain().Recieve("Key,English,Russian\r\nmsg,\"Hello, \"\"soldier\"\"\r\nready?\",\r\n\r\n,orphan,\nlast,Bye,Пока");
            // Skill 3's quoted prereq cell "1,2" gives two parents, and its column 1 and row 2
            // give Position (1,2). Skill 1's empty prereq gives no parents.
            new RSkills().Recieve("ID,WeaponType,Type of effect,uniqueeffect,Value,Value 2,Cost,Max Skill LvL,column,row,skill prereq id\n" +
                "1,Rifle,Dmg,,0.05,0,1,5,1,0,\n2,Rifle,ClipSize,,0.1,0,1,5,0,1,1\n3,Rifle,Custom,CriticalHit,0.1,1.5,2,3,1,2,\"1,2\"\n");

            var english = StuffHolder.LocalizationData["English"];
            Assert.Equal("Hello, \"soldier\"\r\nready?", english["msg"].Value);
            Assert.Equal("Bye", english["last"].Value);
            Assert.Equal(2, english.Count);
            Assert.Equal(string.Empty, StuffHolder.LocalizationData["Russian"]["msg"].Value);
            var skill = StuffHolder.Skills.Single(o => o.Id == 3);
            Assert.Equal(new[] { 1, 2 }, skill.Parents.Select(o => o.Id));
            Assert.Equal(new Vector2(1, 2), skill.Position);
            Assert.Empty(StuffHolder.Skills.Single(o => o.Id == 1).Parents);
        }

        [Fact]
        public void EmptyCellsKeepDefaultsAndOthersParseInvariantIgnoringCase()
        {
            StuffHolder.Init();

            // Upper-case headers still match. For u4_city the empty ENABLED and SOLO ELIGIBLE
            // cells keep their default of true, and the empty MIN LEVEL keeps 0. For u1_arena,
            // FALSE disables the map regardless of case.
            new RMaps().Recieve("ENABLED,ID,KEY,MIN LEVEL,MAX LEVEL,TEAM ELIGIBLE,SOLO ELIGIBLE\n,7,u4_city,,,false,\nFALSE,8,u1_arena,2,9,TRUE,TRUE\n");
            // For rifle1, "tags" and "rifle" map to enum values regardless of case. The tier "x"
            // leaves 0 and logs an error, the empty reload cell keeps the default 1, and a
            // movement cell of -0.1 yields 0.9. The row for plasma9 is dropped.
            new RWeaponStats().Recieve("Key,ID,Cost amount,Cost currency,Type,Tier,Rarity,Dmg per shot,Accuracy,Reload speed,Movement speed,Bullets in magazine\n" +
                "rifle1,1,500,tags,rifle,x,uncommon,12.5,0.65,,-0.1,30\nplasma9,9,1,Gold,Rifle,1,Rare,1,1,1,0,1\n");

            var city = StuffHolder.Maps.Single(o => o.Key == "u4_city");
            Assert.True(city.Enabled);
            Assert.True(city.SoloEligible);
            Assert.False(city.TeamEligible);
            Assert.Equal(0, city.MinLevel);
            Assert.False(StuffHolder.Maps.Single(o => o.Key == "u1_arena").Enabled);
            var rifle = StuffHolder.StuffWeapons.Single(o => o.Key == "rifle1");
            Assert.Equal(CurrencyEnum.Tags, rifle.Currency);
            Assert.Equal(DamageTypeEnum.Rifle, rifle.DamageType);
            Assert.Equal(Rarity.Uncommon, rifle.Rarity);
            Assert.Equal(0, rifle.Tier);
            Assert.Contains(Log, o => o.StartsWith("Error") && o.Contains("Tier") && o.Contains("`x`"));
            Assert.Equal(12.5f, rifle.Properties.Damage);
            Assert.Equal(0.65f, rifle.Properties.Accuracy);
            Assert.Equal(1f, rifle.Properties.ReloadTime);
            // Five decimal places of precision, because 1 + (-0.1) in float is not exactly 0.9.
            Assert.Equal(0.9f, rifle.Properties.MovementSpeed, 5);
            Assert.Equal(30f, rifle.Properties.ClipSize);
            // A key the game has no weapon for is dropped; the frag grenade is always there.
            Assert.Equal(new[] { "rifle1", "frag_grenade" }, StuffHolder.StuffWeapons.Select(o => o.Key));

            // Box chances read the same where the device writes a decimal comma.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // The second row's empty key joins the parts_box group, so both chances land under
            // parts_box. "0.2" still reads as 0.2 under de-DE.
            new RBoxGacha().Recieve("key,box,rarity,chance\nparts_box,1,Common,0.8\n,1,Rare,0.2\n");
            Assert.Equal(new[] { 0.8f, 0.2f }, StuffHolder.SpecialBox["parts_box"].Select(o => o.Chance));
        }

        [Fact]
        public void BaseStatsReadGroupsToTheLastRowWithDefaultsOnlyWhereGiven()
        {
            StuffHolder.Init();

            // A row with an empty first cell keeps the previous group, so "Gold for video" sits
            // under Character. A FreeChestInterval of 600 reads as 10 minutes, and 2.9 gold for
            // video reads as 2.
            new RBaseStats().Recieve("Character,FreeChestInterval,600\n,Gold for video,2.9\nCurrency,Tags_for_gold,100\nCharacterExp,WinMatch,50\nQuests,Quest_buycost,n/a\nCraft,armor_rare_parts,15");

            var stats = StuffHolder.Stats;
            Assert.Equal(TimeSpan.FromMinutes(10), stats.FreeChestInterval);
            Assert.Equal(2, stats.GoldForVideo);
            // The cooldown, MaxWarning and ReminderNotificationDelay are absent from the table, so
            // their built-in defaults apply.
            Assert.Equal(TimeSpan.FromMinutes(5), stats.GoldForVideoCooldown);
            Assert.Equal(15, stats.GetInt("Craft", "armor_rare_parts"));
            Assert.Equal(50, stats.ExpRewardsPlayer[ActionTypeEnum.WinMatch]);
            Assert.Equal(0, stats.ExpRewardsPlayer[ActionTypeEnum.Run]);
            Assert.Equal(3, stats.MaxWarning);
            Assert.Equal(48, stats.ReminderNotificationDelay);
            // The missing Premium group returns the given default 7 but logs an error naming the
            // group.
            Assert.Equal(7, stats.GetInt("Premium", "Premium  Bonus", 7));
            Assert.Contains(Log, o => o.StartsWith("Error") && o.Contains("`Premium`"));
            // With Tags_for_gold at 100, 0.3 gold converts to 0.3 × 100 = 30 tags.
            Assert.Equal(30, CurrencyItem.ConvertGoldToTags(0.3f));
            // Without a default, a missing key or group throws, and so does the unparsable "n/a"
            // behind QuestPaycostBase.
            Assert.ThrowsAny<Exception>(() => stats.GetFloat("Currency", "Gold_for_tags"));
            Assert.ThrowsAny<Exception>(() => stats.GetFloat("Premium", "Premium  Bonus"));
            Assert.ThrowsAny<Exception>(() => stats.QuestPaycostBase);
            // A device whose locale writes decimal commas reads the table's points alike.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal(2, stats.GoldForVideo);

            StuffHolder.Init();
            // After a fresh Init, this one-row table makes Recieve itself throw.
            Assert.ThrowsAny<Exception>(() => new RBaseStats().Recieve("Character,Start gold,50\n"));
        }
    }
}
