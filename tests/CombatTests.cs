using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DalriVex.Tests
{
    public class CombatTests : HangarUiTest
    {
        #region Scene content the test supplies

        GameObject prefabs;

        static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        GameObject Prefab(string name, string path = null)
        {
            var go = Child(prefabs, name);
            if (path != null)
                Resources.Register(path, go);
            return go;
        }

        static RagdollPrefabInfo Skeleton(string name)
        {
            var go = new GameObject(name);
            var root = Child(go, "zero");
            var head = Child(root, "head", 0, 1.6f);
            var info = go.AddComponent<RagdollPrefabInfo>();
            info.Config(new List<BoneInfo>(), new List<BodyRagdoll>(), new List<BoneInfo>(), new List<Rigidbody>(), head.transform, root.transform, Child(root, "guns", 0, 1f).transform);
            Set(info, "topPoint", Child(go, "top", 0, 1.8f).transform);
            Set(info, "beefParent", Child(go, "beef").transform);
            Set(info, "headBoom", Child(go, "boom").transform);
            Set(info, "headRenderer", head.AddComponent<Renderer>());
            return info;
        }

        /// <summary>
        /// What the scenes and prefabs hold that the combat code looks up: the ResourceHolder (soul,
        /// skeleton, ragdoll), the EffectPool, and the prefabs of weapons, charges, effects, pickups
        /// and levels under their Resources paths. Levels have a flag (Conquest) at x -7.
        /// </summary>
        protected override void BuildSceneContent()
        {
            InGameInputControl.Instance.SetSticksToZero();
            prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);

            var skelet = Skeleton("skelet");
            Object.DontDestroyOnLoad(skelet.gameObject);
            var look = skelet.gameObject.AddComponent<PrefabInfo>();
            look.Animator = skelet.gameObject.AddComponent<Animation>();
            look.BodySkinRenderers = new SkinnedMeshRenderer[0];
            look.Jetpacks = new Jetpack[0];
            look.RespawnEffect = Child(skelet.gameObject, "spawn");
            look.EnemyTeamMarker = Child(skelet.gameObject, "marker");
            look.EnemyTeamMarker.AddComponent<Renderer>();
            look.Effects = Enum.GetValues(typeof(BodyEffectEnum)).Cast<BodyEffectEnum>().Where(o => o != BodyEffectEnum.None)
                .Select(o => new EffectHolder { Type = o, Particles = new GameObject[0] }).ToArray();
            skelet.gameObject.AddComponent<CapsuleCollider>();
            skelet.gameObject.layer = (int)LayerEnum.Player;
            var ragdoll = Skeleton("ragdoll");
            ragdoll.HeadBone.gameObject.AddComponent<Rigidbody>();
            ragdoll.transform.SetParent(prefabs.transform);

            var soul = Prefab("soul");
            soul.AddComponent<CharacterController>();
            var scatter = Child(soul, "scatter").AddComponent<ScatterAngleControl>();
            Set(scatter, "render", new List<Renderer>());
            Set(scatter, "itemUp", Child(scatter.gameObject, "up").transform);
            Set(scatter, "itemDown", Child(scatter.gameObject, "down").transform);
            soul.AddComponent<Soul>();

            var holderGo = new GameObject("ResourceHolder");
            holderGo.SetActive(false);
            Object.DontDestroyOnLoad(holderGo);
            var holder = holderGo.AddComponent<ResourceHolder>();
            Set(holder, "XBoxButtons", new List<ButtonIcon>());
            Set(holder, "PSButtons", new List<ButtonIcon>());
            holder.SoulPrefab = soul;
            holder.SkeletPrefab = skelet;
            holder.RagdollPrefab = ragdoll;
            holderGo.SetActive(true);

            var effects = new[] { "defaultFleshHit", "defaultFleshHitNoBlood", "defaultWallHit", "defaultRichochet", "defaultBloodOnWall" };
            var poolGo = new GameObject("EffectPool");
            poolGo.SetActive(false);
            Object.DontDestroyOnLoad(poolGo);
            var pool = poolGo.AddComponent<EffectPool>();
            var effectPrefabs = new List<GameObject>();
            foreach (var name in effects)
            {
                var effect = Prefab(name);
                // The flesh hit's system sits on a child, as in a prefab of several systems.
                (name == "defaultFleshHit" ? Child(effect, "blood") : effect).AddComponent<ParticleSystem>();
                Set(pool, name, effect);
                effectPrefabs.Add(effect);
            }
            Set(pool, "prefabs", effectPrefabs);
            poolGo.SetActive(true);

            var camera = new GameObject("Main Camera");
            Object.DontDestroyOnLoad(camera);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CombatCamera>();

            var gun = Prefab("gun");
            var gunInfo = gun.AddComponent<GunPrefabInfo>();
            gunInfo.barrel = new Vector2(0.5f, 0);
            gunInfo.LaserRay = Child(gun, "laser").transform;
            var melee = Prefab("melee");
            melee.AddComponent<MeleePrefabInfo>();
            foreach (var weapon in StuffHolder.StuffWeapons)
                Resources.Register("Weapons/__prefabs/" + weapon.Key, weapon.DamageType == DamageTypeEnum.Melee ? melee : gun);
            Prefab("flash", "Effects/projectors/shoot_flash_prefab").AddComponent<ProjectorBehaviour>();
            Child(Prefab("ray", "Effects/ray/prefab"), "beam").AddComponent<Renderer>();
            Prefab("bullet", "Bullets/0/prefab");
            Prefab("rocket", "Bullets/1/prefab");
            Prefab("belt", "Bullets/1002/prefab");
            foreach (GameRoom.BonusTypeEnum type in Enum.GetValues(typeof(GameRoom.BonusTypeEnum)))
            {
                var bonus = Prefab("bonus" + type, "InGameBonuses/" + (int)type);
                bonus.tag = "bonus";
                bonus.AddComponent<MapPickupBonus>().bonusType = type;
            }

            foreach (var key in new[] { "u4_city", "u1_arena", "u2_base" })
            {
                var level = Prefab(key, "Levels/_prefabs/" + key);
                level.AddComponent<Level>();
                var floor = Child(level, "floor", 0, -0.5f);
                floor.layer = (int)LayerEnum.Level;
                floor.AddComponent<BoxCollider>().size = new Vector3(30, 1, 1);
                var flag = Child(level, "flag", -7, 0).AddComponent<CaptureFlagInfo>();
                flag.dress = flag.gameObject.AddComponent<Renderer>();
                flag.progressBar = Child(flag.gameObject, "bar").AddComponent<Renderer>();
                flag.markGray = Child(flag.gameObject, "gray");
                flag.markBlue = Child(flag.gameObject, "blue");
                flag.markRed = Child(flag.gameObject, "red");
            }

            // The tutorial level: the four markers the steps show, the first at x 3; the medkit of
            // the healing step lies at the third.
            var tutorial = Prefab("tutorial_level", "Levels/_prefabs/tutorial_level");
            var markers = Child(tutorial, "waypoints");
            var waypointInfo = typeof(Level).Assembly.GetType("DalriVex.FlatArmy2.WaypointInfo");
            foreach (var x in new[] { 3f, 5f, 4f, 9f })
            {
                var marker = Child(markers, "marker", x, 0);
                Set(marker.AddComponent(waypointInfo), "waypoint", Child(marker, "arrow"));
            }
            Child(markers.transform.GetChild(2).gameObject, "medkit", 0, 0.2f).AddComponent<MapPickupBonus>().bonusType = GameRoom.BonusTypeEnum.Medkit;
            tutorial.AddComponent<TutorialLevel>();
        }

        #endregion

        #region Start of the game

        /// <summary>
        /// "play" in the hangar with the map and game type chosen, up to the started match.
        /// </summary>
        internal GameRoom Play(GameTypeEnum type, string mapKey = "u4_city", bool offline = true)
        {
            var data = Main.Instance.Data;
            data.Set("current_selected_map", StuffHolder.Maps.First(o => o.Key == mapKey));
            data.Set("mission_gametype", StuffHolder.GameTypes.First(o => o.Type == type));
            Main.Send("set_mission_type_tab", null, offline ? CombatModeEnum.Offline : CombatModeEnum.Online);
            if (!offline)
                Assert.True(RunUntil(() => Main.Instance.PhotonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby));
            Main.Send("play", null);
            Assert.True(RunUntil(() => Main.Instance.StateMachine.StateName == "CombatState" && Room != null && Room.GameStatus == GameRoom.GameStatusEnum.Started));
            return Room;
        }

        static GameRoom Room
        {
            get { return Main.Instance.PhotonClient == null ? null : Main.Instance.PhotonClient.CurrentRoom; }
        }

        static LocalPlayer Me
        {
            get { return Main.Instance.PhotonClient.LocalPlayer; }
        }

        static List<CombatBot> Bots
        {
            get { return Room.Players.Values.OfType<CombatBot>().ToList(); }
        }

        /// <summary>
        /// Stands the soul on ground (nothing is simulated) and respawns the player.
        /// </summary>
        internal static void Respawn()
        {
            Me.DoRespawn();
            Soul.Instance.GetComponent<CharacterController>().isGrounded = true;
            RunGame(0.2f);
        }

        static void AdvanceServerClock(double seconds)
        {
            ServerSettings.SetTime(ServerSettings.UtcNow.AddSeconds(seconds));
        }

        public override void Dispose()
        {
            ServerSettings.SetTime(DateTime.UtcNow);
            base.Dispose();
        }

        /// <summary>
        /// Runs frames for the game time given, or until the condition holds.
        /// </summary>
        static bool RunGame(float seconds, Func<bool> until = null)
        {
            for (float t = 0; t < seconds; t += EngineLoop.FixedStep)
            {
                if (until != null && until())
                    return true;
                RunFrame();
            }
            return until != null && until();
        }

        /// <summary>
        /// The player stands just left of the bot, aims right and holds the melee button until the
        /// bot dies (false after the time given).
        /// </summary>
        static bool MeleeUntilDead(GamePlayer bot, float seconds = 15f)
        {
            var input = InGameInputControl.Instance;
            input.SetStick(StickerType.Shooting, Vector2.right, false);
            input.SetStick(StickerType.Melee, Vector2.right, true);
            var dead = RunGame(seconds, () =>
            {
                Soul.Instance.transform.position = bot.Position - new Vector2(0.4f, 0);
                return !bot.Alive;
            });
            input.SetSticksToZero();
            return dead;
        }

        /// <summary>
        /// Every bot but the one given falls to an accident, and does again as it comes back; the
        /// first time, until the charges they fired are gone (2 s of flight, then hidden) and the
        /// bot given stands: one of them may have killed it, and a bot comes back 1 to 3 s after
        /// its death (or its joining).
        /// </summary>
        static void OutOfTheWay(GamePlayer bot, bool first = false)
        {
            foreach (var other in Bots.Where(o => o != bot && o.Alive))
                other.TakeDamage(null, Vector3.zero, 1, DamageTypeEnum.Accident);
            if (first)
            {
                RunGame(2.5f, () => { OutOfTheWay(bot); return false; });
                Assert.True(RunGame(3.5f, () => { OutOfTheWay(bot); return bot.Alive; }));
            }
        }

        /// <summary>
        /// An offline deathmatch with the player invulnerable, and its first bot alone on the map
        /// for the player to fire at.
        /// </summary>
        CombatBot BotToShootAt()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch);
            Respawn();
            Me.Invulnerable = true;
            Assert.True(RunGame(10f, () => Bots.Count == 3));
            var bot = Bots[0];
            OutOfTheWay(bot, true);
            return bot;
        }

        static T Stat<T>(GamePlayer player, string key)
        {
            return (T)(player.CustomProperties[key] ?? default(T));
        }

        #endregion

        #region Matches

        [Theory]
        [InlineData(GameTypeEnum.Deathmatch, typeof(GameRoom))]
        [InlineData(GameTypeEnum.TeamDeathmatch, typeof(TDMRoom))]
        [InlineData(GameTypeEnum.Collect, typeof(CollectRoom))]
        [InlineData(GameTypeEnum.Conquest, typeof(ConquestRoom))]
        public void AnOfflineMatchAgainstBotsEndsByItsTimerWithRankedStatsInRewardState(GameTypeEnum type, Type roomType)
        {
            StartInHangar();
            var room = Play(type);

            Assert.IsType(roomType, room);
            Assert.True(Me.IsMasterClient);
            Assert.Equal(1, Me.ID);
            Respawn();
            // The bots join a second apart, stand 1 to 3 s later and fight one another (again 1 to
            // 3 s after each death): all three are in, and an enemy stands, by 5 s.
            Assert.True(RunGame(10f, () => Bots.Count == 3 && Bots.Any(o => o.Alive && (o.Team == 0 || o.Team != Me.Team))));
            Assert.All(Bots, o => Assert.True(o.ID < 0));
            if (DalriVex.FlatArmy2.Helper.IsTeamGametype(type))
            {
                Assert.Equal(2, room.GamePlayers.Count(o => o.Team == 1));
                Assert.Equal(2, room.GamePlayers.Count(o => o.Team == 2));
            }
            var victim = Bots.First(o => o.Alive && (o.Team == 0 || o.Team != Me.Team));
            Assert.True(MeleeUntilDead(victim));
            RunGame(5f);

            AdvanceServerClock(200);
            Assert.True(RunGame(2f, () => Main.Instance.StateMachine.StateName != "CombatState"));
            Assert.Equal("RewardState", Main.Instance.StateMachine.StateName);
            var stat = Main.Instance.Data.Get<EndGameStat>("update_end_game_stats");
            Assert.NotNull(stat);
            Assert.Equal(type, stat.gameType);
            Assert.True(stat.isOfflineMode);
            Assert.Equal(4, stat.players.Count);
            Assert.Same(stat.localPlayer, stat.players.Single(o => o.nickname == "Tester"));
            Assert.True(stat.players.Single(o => o.nickname == victim.NickName).deaths >= 1);
            Assert.True(stat.players.Sum(o => o.kills) >= 1);
            for (int i = 1; i < stat.players.Count; i++)
                Assert.True(stat.players[i - 1].realScore >= stat.players[i].realScore);
            Assert.Equal(Enumerable.Range(1, 4), stat.players.Select(o => o.place).OrderBy(o => o));
        }

        /// <summary>
        /// The end countdown lowers the other sounds; leaving the match during it puts them back.
        /// </summary>
        [Fact]
        public void LeavingDuringTheEndCountdownPutsTheSoundsBack()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch).EndTime = ServerSettings.UtcNow.AddSeconds(5);
            var timer = Make<GameTimer>();
            Parts(timer, "counter", "counter2", "timer", "shadow");
            Activate(timer);
            RunGame(1f);
            Assert.True(AudioListener.volume < 1);
            Main.Send("messagebox_closed", null, "leave", 0);
            RunGame(1f);
            Assert.Equal(1, AudioListener.volume);
        }

        [Fact]
        public void AnOnlineMatchRunsThroughThePhotonPeerToRewardState()
        {
            StartInHangar();
            var room = Play(GameTypeEnum.Deathmatch, "u1_arena", offline: false);

            Assert.False(Main.Instance.IsOfflineMode);
            Assert.IsNotType<OfflineClient>(Main.Instance.PhotonClient);
            Assert.True(Me.IsMasterClient);
            Respawn();
            Me.Invulnerable = true;
            var moved = Me.Position;
            InGameInputControl.Instance.SetStick(StickerType.Moving, Vector2.right, true);
            RunGame(0.5f);
            InGameInputControl.Instance.SetSticksToZero();
            Assert.True(Me.Position.x > moved.x + 1);
            // Bots join through NpcJoin events that the server hands back to the master (and
            // fight one another, so not all three need stand at once).
            Assert.True(RunGame(10f, () => Bots.Count == 3 && Bots.Any(o => o.Alive)));
            var victim = Bots.First(o => o.Alive);
            var deaths = Stat<int>(victim, PropertyEnum.Deaths);
            Assert.True(MeleeUntilDead(victim));
            Assert.True(RunGame(1f, () => Stat<int>(victim, PropertyEnum.Deaths) == deaths + 1));

            AdvanceServerClock(200);
            Assert.True(RunGame(2f, () => Main.Instance.StateMachine.StateName == "RewardState"));
            var stat = Main.Instance.Data.Get<EndGameStat>("update_end_game_stats");
            Assert.False(stat.isOfflineMode);
            Assert.True(stat.isMaster);
            Assert.Equal(4, stat.players.Count);
            Assert.NotNull(stat.localPlayer);
        }

        /// <summary>
        /// The online client keeps its local player from match to match: each match's stats (its
        /// experience and quest progress) count only the actions of that match.
        /// </summary>
        [Fact]
        public void ASecondOnlineMatchCountsOnlyItsOwnActions()
        {
            StartInHangar();
            for (var round = 0; round < 2; round++)
            {
                Play(GameTypeEnum.Deathmatch, "u1_arena", offline: false);
                Respawn();
                Me.Invulnerable = true;
                Assert.True(RunGame(10f, () => Bots.Any(o => o.Alive)));
                Bots.First(o => o.Alive).TakeDamage(Me, Vector3.right, 10000, DamageTypeEnum.Melee);
                AdvanceServerClock(200);
                Assert.True(RunGame(2f, () => Main.Instance.StateMachine.StateName == "RewardState"));
                var stat = Main.Instance.Data.Get<EndGameStat>("update_end_game_stats");
                Assert.Equal(10000, stat.actions.GetTotalActions()[ActionTypeEnum.HurtPeople]);
                Main.Send(RewardState.Events.ExitButton);
                Assert.True(RunGame(2f, () => Main.Instance.StateMachine.StateName == "HangarState"));
            }
        }

        /// <summary>
        /// The master keeps its new online room open for the matchmaking time: another device
        /// looking for the same map and game type joins it, and the match starts for both.
        /// </summary>
        [Fact]
        public void ASecondDeviceFindsTheMastersOnlineRoomAndBothPlayTheMatch()
        {
            StartInHangar();
            Main.Instance.Data.Set("current_selected_map", StuffHolder.Maps.First(o => o.Key == "u1_arena"));
            Main.Send("set_mission_type_tab", null, CombatModeEnum.Online);
            Assert.True(RunUntil(() => Main.Instance.PhotonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby));
            Main.Send("play", null);
            Assert.True(RunUntil(() => Main.Instance.StateMachine.StateName == "CombatState"));

            var other = new ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient { NickName = "Other" };
            other.ConnectToRegionMaster(null);
            Assert.True(RunGame(1f, () => { other.Service(EngineLoop.FixedStep); return other.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby; }));
            other.OpJoinRandomRoom(new ExitGames.Client.Photon.Hashtable { { "MapKey", "u1_arena" }, { "GameType", (int)GameTypeEnum.Deathmatch }, { "Opened", true } }, 4);
            RunGame(0.1f, () => { other.Service(EngineLoop.FixedStep); return false; });

            Assert.NotNull(other.CurrentRoom);
            Assert.Equal(Room.Name, other.CurrentRoom.Name);
            Assert.Equal(GameRoom.GameStatusEnum.WaitForOtherPlayers, Room.GameStatus);
            Assert.Contains(Room.Players.Values, o => o is RemotePlayer && o.NickName == "Other");
            Assert.True(RunGame(StuffHolder.Stats.MatchmakingDuration, () => { other.Service(EngineLoop.FixedStep); return Room.GameStatus == GameRoom.GameStatusEnum.Started; }));
            RunGame(0.1f, () => { other.Service(EngineLoop.FixedStep); return false; });
            Assert.Equal((int)GameRoom.GameStatusEnum.Started, other.CurrentRoom.CustomProperties["GS"]);
            Assert.Equal(false, other.CurrentRoom.CustomProperties["Opened"]);
        }

        /// <summary>
        /// From the hangar, once it has connected to Photon, to the squad lobby as its master.
        /// </summary>
        void StartSquad()
        {
            StartInHangar();
            Main.Send("set_mission_type_tab", null, CombatModeEnum.Friends);
            Assert.True(RunUntil(() => Log.Any(l => l.Contains("Online client READY"))));
            Main.Send("play", null);
            Assert.Equal("SquadSetupState", Main.Instance.StateMachine.StateName);
        }

        /// <summary>
        /// A squad's master plays on with "next game": the squad of the third round still lists
        /// the master once.
        /// </summary>
        [Fact]
        public void ASquadsThirdRoundListsItsMasterOnce()
        {
            StartSquad();
            for (var round = 1; round < 3; round++)
            {
                Main.Send(SquadSetupState.PlayButton);
                Assert.True(RunUntil(() => Main.Instance.StateMachine.StateName == "CombatState" && Room.GameStatus == GameRoom.GameStatusEnum.Started));
                AdvanceServerClock(200);
                Assert.True(RunUntil(() => Main.Instance.StateMachine.StateName == "RewardState"));
                Main.Send(RewardState.Events.NextGameButton);
                Assert.True(RunUntil(() => Main.Instance.StateMachine.StateName == "SquadSetupState"));
            }
            Assert.Equal(new[] { "Tester" }, Main.Instance.Data.Get<DalriVex.FlatArmy2.Interface.SquadGameInfo>(SquadSetupState.GameInfo).Players.Select(o => o.Nickname));
        }

        /// <summary>
        /// A squad's play with the Photon client out of the lobby shows the connection problem;
        /// closing it returns to the hangar.
        /// </summary>
        [Fact]
        public void ASquadPlayWhileDisconnectedReturnsToTheHangar()
        {
            StartSquad();
            var boxes = new List<MessageContent>();
            Main.Instance.Data.EventManager.AddEvent(MessageBox.Events.MessageBoxShow, a => boxes.Add((MessageContent)a.Args[0]));
            Main.Instance.PhotonClient.Disconnect();
            Main.Send(SquadSetupState.PlayButton);
            Assert.True(RunUntil(() => boxes.Count > 0, 3));
            Assert.Equal("JoinSquadRoomState", Main.Instance.StateMachine.StateName);
            Assert.Equal(MessageBox.Ids.FatalMsgBox, boxes.Single().Id);
            Assert.Equal(L._("connection_problem"), boxes.Single().Text);
            Main.Send("messagebox_closed", null, MessageBox.Ids.FatalMsgBox, 0);
            Assert.Equal("HangarState", Main.Instance.StateMachine.StateName);
        }

        /// <summary>
        /// The end-of-match rows: the bots are bots, and the player's row holds its best kill
        /// streak and its head hits; its charges that hit and missed reach the profile's accuracy.
        /// The player fires at a bot's head height and into the air, takes down two bots, and dies.
        /// </summary>
        [Fact]
        public void TheMatchRowsTellBotsAndCarryThePlayersStreakHeadHitsAndAccuracyToTheProfile()
        {
            var bot = BotToShootAt();
            var input = InGameInputControl.Instance;
            input.SetStick(StickerType.Shooting, Vector2.right, true);
            RunGame(0.5f, () =>
            {
                OutOfTheWay(bot);
                Soul.Instance.transform.position = bot.AttachedAvatar.transform.position + new Vector3(-2f, 0.75f);
                return false;
            });
            input.SetStick(StickerType.Shooting, Vector2.up, true);
            RunGame(0.5f);
            input.SetSticksToZero();
            for (var i = 0; i < 2; i++)
            {
                Assert.True(RunGame(5f, () => Bots.Any(o => o.CanHitBy(Me))));
                Bots.First(o => o.CanHitBy(Me)).TakeDamage(Me, Vector3.right, 10000, DamageTypeEnum.Melee);
            }
            var kills = Stat<int>(Me, PropertyEnum.Kills);
            RunGame(2.5f);
            Me.Invulnerable = false;
            Me.TakeDamage(null, Vector3.zero, 1, DamageTypeEnum.Accident);
            Assert.Equal(0, Me.KillStreak);

            AdvanceServerClock(200);
            Assert.True(RunGame(2f, () => Main.Instance.StateMachine.StateName == "RewardState"));
            var stat = Main.Instance.Data.Get<EndGameStat>("update_end_game_stats");
            Assert.Equal(new[] { false, true, true, true }, stat.players.Select(o => o.isBot).OrderBy(o => o));
            Assert.False(stat.localPlayer.isBot);
            Assert.True(kills >= 2);
            Assert.Equal(kills, stat.localPlayer.killstreak);
            Assert.Equal(Me.ActionsTrackerInst.GetTotalActions()[ActionTypeEnum.Headshot], stat.localPlayer.headshots);
            Assert.InRange(stat.localPlayer.headshots, 1, stat.localPlayer.shootHits);
            Assert.True(stat.localPlayer.shootMiss > 0);
            // Saved by the next save tick; the accuracy is worked out as the profile loads.
            RunGame(1.5f);
            var profile = new AccountManager().TryToLoadData().Profile;
            Assert.Equal(((float)stat.localPlayer.shootHits / (stat.localPlayer.shootHits + stat.localPlayer.shootMiss)).ToString("0.0%"), profile.accuracy);
            Assert.Equal(kills, profile.killstreak);
        }

        /// <summary>
        /// Bots pick the nearest visible enemy within 10 units, go for it along the waypoints and
        /// fire at it: a charge leaves a bot that has moved away from the spawn points, aimed at a
        /// player within range.
        /// </summary>
        [Fact]
        public void ABotGoesForItsTargetAndFiresAtIt()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch);
            Respawn();
            var spawns = DalriVex.FlatArmy2.Level.Instance.respawnPoints;

            var flying = new HashSet<Charge>();
            var aimed = RunGame(60f, () =>
            {
                // The hidden charges too: the pool fires them again, each time a new flight.
                foreach (var charge in BulletPool.Instance.GetComponentsInChildren<Charge>(true))
                {
                    if (!charge.Visible)
                    {
                        flying.Remove(charge);
                        continue;
                    }
                    var bot = charge.Owner as CombatBot;
                    if (bot == null || !flying.Add(charge) || spawns.Any(o => Vector2.Distance(o, bot.Position) < 0.5f) || charge.Velocity.magnitude < 1)
                        continue;
                    if (Room.GamePlayers.Any(p => p != bot && p.Alive && Vector2.Distance(p.Position, bot.Position) <= 10
                                                  && Vector2.Angle(charge.Velocity, p.Position - bot.Position) < 5))
                        return true;
                }
                return false;
            });
            Assert.True(aimed);
        }

        /// <summary>
        /// A new player plays the combat tutorial as its guidance says: it presses the control the
        /// guide points at, walks to the marker shown, and fights each bot hand to hand (a thrown
        /// grenade meets no ground here, so the third bot too). The third bot's death ends the
        /// match, and the still unregistered player goes to registration.
        /// </summary>
        [Fact]
        public void TheCombatTutorialIsPlayedToItsEnd()
        {
            StartGame();
            Assert.True(RunGame(5f, () => Soul.Instance != null && Me.Alive));
            Soul.Instance.GetComponent<CharacterController>().isGrounded = true;
            Assert.IsType<TutorialLevel>(DalriVex.FlatArmy2.Level.Instance);
            Assert.Equal(GameTypeEnum.Tutorial, Room.GameType);
            Assert.Equal(Vector2.zero, Me.Position);

            var input = InGameInputControl.Instance;
            var data = Main.Instance.Data;
            var markers = DalriVex.FlatArmy2.Level.Instance.transform.Find("waypoints").GetChilds().ToList();
            var bots = new HashSet<TutorialBot>();
            var ended = RunGame(180f, () =>
            {
                if (Main.Instance.StateMachine.StateName != "TutorialCombatState")
                    return true;
                var marker = markers.FirstOrDefault(o => o.gameObject.activeSelf && o.GetChild(0).gameObject.activeSelf);
                var bot = Room.Players.Values.OfType<TutorialBot>().FirstOrDefault(o => o.Alive);
                if (bot != null)
                    bots.Add(bot);
                // Hand to hand from 1.2 units: inside the melee weapon's reach, outside the range
                // in which a bot turns to melee.
                var target = marker != null ? (float?)marker.position.x : bot != null ? bot.Position.x - 1.2f : null;
                var guided = new Func<StickerType, bool>(t => data.Get(StickerButtonControl.GetGuideDataname(t), GuideDirectionEnum.None) != GuideDirectionEnum.None);
                var move = target.HasValue && Mathf.Abs(target.Value - Me.Position.x) > 0.1f ? new Vector2(Mathf.Sign(target.Value - Me.Position.x), 0) : guided(StickerType.Moving) ? Vector2.right : Vector2.zero;
                input.SetStick(StickerType.Moving, move, move != Vector2.zero);
                input.SetStick(StickerType.Shooting, Vector2.right, false);
                input.SetStick(StickerType.Melee, Vector2.right, guided(StickerType.Melee) || (marker == null && bot != null && move == Vector2.zero));
                input.SetStick(StickerType.Reload, guided(StickerType.Reload) ? Vector2.right : Vector2.zero, guided(StickerType.Reload));
                input.SetStick(StickerType.Grenade, guided(StickerType.Grenade) ? Vector2.right : Vector2.zero, guided(StickerType.Grenade));
                return false;
            });
            input.SetSticksToZero();

            Assert.True(ended);
            Assert.Equal(3, bots.Count);
            Assert.All(bots, o => Assert.Equal(1, Stat<int>(o, PropertyEnum.Deaths)));
            Assert.Equal(3, Stat<int>(Me, PropertyEnum.Kills));
            Assert.Equal("RegistrationState", Main.Instance.StateMachine.StateName);
        }

        #endregion

        #region Rules

        /// <summary>
        /// Past the second tutorial stage the mouse takes over: the touch canvases the scene holds
        /// (here none) are hidden and the stick buttons turned off.
        /// </summary>
        [Fact]
        public void MouseInputTurnsTheStickButtonsOff()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch);
            CharacterData.Instance.TutorialStage = 3;
            MouseInput.Init();
            RunGame(0.1f);
            Assert.False(Model.Get(StickerButtonControl.GetEnabledDataname(StickerType.Shooting), true));
        }

        /// <summary>
        /// The acid cave's rain hurts those within its zone, which stands where the level does.
        /// </summary>
        [Fact]
        public void TheAcidZoneStandsWithItsLevel()
        {
            var cave = Make<AcidCave>();
            cave.damageZone = new Voidzone { center = new Vector3(0, 1), size = new Vector3(4, 2) };
            cave.transform.position = new Vector3(10, 0);
            Assert.True(cave.IsInVoidzone(new Vector3(11, 1)));
            Assert.False(cave.IsInVoidzone(new Vector3(0, 1)));
        }

        [Fact]
        public void DamageIsTakenWhereThePlayerIsOwnedWithHeadshotsAndShareOfMaxHealth()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch);
            Respawn();
            Assert.True(RunGame(10f, () => Bots.Any(o => o.Alive)));
            var bot = Bots.First(o => o.Alive);
            var weapon = Me.Weapons[WeaponSlotEnum.Primary].Item.StuffId;
            var body = new DamageHitInfo { LocalPoint = new Vector3(0, 0.9f, 0) };
            var head = new DamageHitInfo { LocalPoint = new Vector3(0, 1.8f, 0) };

            var hp = bot.HitPoints;
            Assert.True(hp > 0 && hp == bot.MaxHitPoints);
            bot.TakeDamage(Me, Vector3.right, 10, DamageTypeEnum.Rifle, weapon, body);
            Assert.Equal(hp - 10, bot.HitPoints);
            bot.TakeDamage(Me, Vector3.right, 10, DamageTypeEnum.Rifle, weapon, head);
            Assert.Equal(hp - 25, bot.HitPoints);
            bot.TakeDamage(Me, Vector3.right, 0.1f, DamageTypeEnum.HandGrenade, weapon, body);
            Assert.Equal(hp - 25 - 0.1f * bot.MaxHitPoints, bot.HitPoints, 3);
            var actions = Me.ActionsTrackerInst.GetActionsByWeapon();
            Assert.Equal(1f, actions[ActionTypeEnum.Headshot][weapon]);
            Assert.Equal(25f + 0.1f * bot.MaxHitPoints, actions[ActionTypeEnum.HurtPeople][weapon], 3);

            // Acid (void zone) takes a share of max health; an invulnerable player takes nothing.
            var mine = Me.HitPoints;
            Me.TakeDamage(null, Vector3.zero, 0.1f, DamageTypeEnum.VoidZone);
            Assert.Equal(mine - 0.1f * Me.MaxHitPoints, Me.HitPoints, 3);
            Me.Invulnerable = true;
            Assert.False(Me.CanHitBy(bot));
            Me.TakeDamage(bot, Vector3.left, 50, DamageTypeEnum.Rifle);
            Assert.Equal(mine - 0.1f * Me.MaxHitPoints, Me.HitPoints, 3);
            Me.Invulnerable = false;

            bot.TakeDamage(Me, Vector3.right, hp, DamageTypeEnum.Rifle, weapon, body);
            Assert.False(bot.Alive);
            Assert.False(bot.CanHitBy(Me));

            // An explosive belt set off where the player stands: the explosion takes the grenade's
            // share of max health from everyone within its zone, the player too (no kill credit;
            // a bot that has come near dies with it).
            var standing = Bots.Where(o => o.Alive).ToList();
            Main.Instance.PhotonClient.SendShoot(new ShootInfo { Position = Me.Position + Vector2.up * 0.5f, Direction = Vector2.right, WeaponSlot = WeaponSlotEnum.ExplosiveBelt, DamageType = DamageTypeEnum.HandGrenade, DamageMod = 1 });
            Assert.False(Me.Alive);
            Assert.Equal(1, Stat<int>(Me, PropertyEnum.Deaths));
            Assert.Equal(1 + standing.Count(o => !o.Alive), Stat<int>(Me, PropertyEnum.Kills));
        }

        [Fact]
        public void KillCreditGoesToTheKillerAndToTheOthersWhoHurtTheVictim()
        {
            StartInHangar();
            Play(GameTypeEnum.Deathmatch);
            Respawn();
            // The bots fight on while the test waits: the player keeps out of it until its death.
            Me.Invulnerable = true;
            // They fight one another, so not all three need stand at once: the victim stands (1 to
            // 3 s after its joining or death).
            Assert.True(RunGame(10f, () => Bots.Count == 3 && Bots[0].Alive));
            var victim = Bots[0];
            var helper = Bots[1];
            var events = new List<ZEventArgs>();
            foreach (var name in new[] { "combat_kill_strike", "show_killer_banner_info", "start_respawn_process" })
                Main.Instance.Data.EventManager.AddEvent(name, events.Add);
            var helperKills = Stat<int>(helper, PropertyEnum.Kills);
            var helperAssists = Stat<int>(helper, PropertyEnum.Assists);
            var victimDeaths = Stat<int>(victim, PropertyEnum.Deaths);

            victim.TakeDamage(helper, Vector3.left, 1, DamageTypeEnum.Rifle);
            victim.TakeDamage(Me, Vector3.left, 10000, DamageTypeEnum.Melee);

            Assert.False(victim.Alive);
            // The blow pushes the ragdoll along, not up and away as an explosion would.
            Assert.Equal(0, victim.AttachedAvatar.GetComponent<Customizator>().RagdollInstance.GetComponentInChildren<Rigidbody>().velocity.y, 3);
            Assert.Equal(1, Stat<int>(Me, PropertyEnum.Kills));
            Assert.Equal(1, Me.KillStreak);
            Assert.Equal(1, Me.Score);
            Assert.Equal(victimDeaths + 1, Stat<int>(victim, PropertyEnum.Deaths));
            Assert.Equal(helperAssists + 1, Stat<int>(helper, PropertyEnum.Assists));
            Assert.Equal(helperKills, Stat<int>(helper, PropertyEnum.Kills));
            Assert.Equal(new object[] { 1, victim.NickName }, events.Single().Args);
            // The master brings the bot back after one to three seconds.
            Assert.True(RunGame(4f, () => victim.Alive));

            events.Clear();
            helperKills = Stat<int>(helper, PropertyEnum.Kills);
            Me.Invulnerable = false;
            Me.TakeDamage(helper, Vector3.left, 10000, DamageTypeEnum.Rifle);
            Assert.False(Me.Alive);
            Assert.Equal(1, Stat<int>(Me, PropertyEnum.Deaths));
            Assert.Equal(0, Me.KillStreak);
            Assert.Equal(helperKills + 1, Stat<int>(helper, PropertyEnum.Kills));
            Assert.Same(helper, ((DeathInfo)events.Single().Args[0]).Killer);
            Assert.True(RunGame(4f, () => events.Any(o => o.EventName == "start_respawn_process")));
        }

        /// <summary>
        /// The player fires its gun at a bot from 2 units, the other bots out of the way for a
        /// while: its charges hit the bot (hit points fall by the gun's damage, the flesh hit shows)
        /// until it dies, and the kill is the player's.
        /// </summary>
        [Fact]
        public void GunChargesHitABotUntilItDiesAndTheKillIsTheShooters()
        {
            var bot = BotToShootAt();
            var damage = Me.Weapons[WeaponSlotEnum.Primary].Props.Damage;
            var deaths = Stat<int>(bot, PropertyEnum.Deaths);
            var hp = new List<float> { bot.HitPoints };

            InGameInputControl.Instance.SetStick(StickerType.Shooting, Vector2.right, true);
            var dead = RunGame(10f, () =>
            {
                OutOfTheWay(bot);
                Soul.Instance.transform.position = bot.AttachedAvatar.transform.position - new Vector3(2f, 0);
                if (bot.HitPoints != hp.Last())
                    hp.Add(bot.HitPoints);
                return !bot.Alive;
            });
            InGameInputControl.Instance.SetSticksToZero();

            Assert.True(dead);
            Assert.True(EffectPool.Instance.GetComponentsInChildren<ParticleSystem>().Single(o => o.name == "blood").particleCount > 0);
            Assert.Equal(damage, hp[0] - hp[1]);
            Assert.Equal(1, Stat<int>(Me, PropertyEnum.Kills));
            Assert.Equal(deaths + 1, Stat<int>(bot, PropertyEnum.Deaths));
        }

        /// <summary>
        /// A charge stops at the first bot it hurts: of two bots standing together, each hit hurts
        /// one (the gun's damage), and the player's row counts no more hits than charges fired.
        /// </summary>
        [Fact]
        public void AChargeStopsAtTheFirstOfTwoBotsAndIsOneHit()
        {
            BotToShootAt();
            Assert.True(RunGame(5f, () => Bots.Count(o => o.Alive) > 1));
            var pair = Bots.Where(o => o.Alive).Take(2).ToList();
            var paths = pair.Select(o => (Pathfinder)typeof(CombatBot).GetField("pathfinder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o)).ToList();

            InGameInputControl.Instance.SetStick(StickerType.Shooting, Vector2.right, true);
            RunGame(0.5f, () =>
            {
                foreach (var other in Bots.Where(o => !pair.Contains(o) && o.Alive))
                    other.TakeDamage(null, Vector3.zero, 1, DamageTypeEnum.Accident);
                paths.ForEach(o => o.Init(new Vector2(2, 0)));
                Soul.Instance.transform.position = Vector3.zero;
                return false;
            });
            InGameInputControl.Instance.SetSticksToZero();

            var stat = Me.GetStats();
            Assert.True(stat.shootHits > 0);
            Assert.Equal(stat.shootHits * Me.Weapons[WeaponSlotEnum.Primary].Props.Damage, Me.ActionsTrackerInst.GetActionsByWeapon()[ActionTypeEnum.HurtPeople].Values.Sum());
            Assert.True(stat.shootMiss >= 0);
        }

        [Theory]
        [InlineData(GameTypeEnum.TeamDeathmatch)]
        [InlineData(GameTypeEnum.Deathmatch)]
        public void TeamsRespawnAtTheirEndOfTheMapOtherwiseAwayFromEveryone(GameTypeEnum type)
        {
            StartInHangar();
            Play(type);
            Respawn();
            Assert.True(RunGame(10f, () => Bots.Count == 3));
            var points = DalriVex.FlatArmy2.Level.Instance.respawnPoints;
            Assert.Equal(new[] { -8f, -6f, 6f, 8f }, points.Select(o => o.x).OrderBy(o => o));

            for (int i = 0; i < 6; i++)
            {
                Me.TakeDamage(null, Vector3.zero, 1, DamageTypeEnum.Accident);
                // Every player counts, the fallen one where it fell too.
                var others = Room.GamePlayers.Select(o => o.Position).ToList();
                Me.DoRespawn();
                Assert.True(Me.Alive);
                Assert.Contains(Me.Position, points);
                if (type == GameTypeEnum.TeamDeathmatch)
                    Assert.Contains(Me.Position.x, Me.Team == 1 ? new[] { -8f, -6f } : new[] { 6f, 8f });
                else if (points.Any(p => others.All(o => Vector2.Distance(p, o) > 3)))
                    Assert.True(others.All(o => Vector2.Distance(Me.Position, o) > 3));
                RunGame(0.5f);
            }
        }

        [Fact]
        public void PickupsHealArmAndScoreTheOneWhoReachesThem()
        {
            StartInHangar();
            var room = Play(GameTypeEnum.Collect);
            Respawn();
            var at = Me.Position;

            Me.TakeDamage(null, Vector3.zero, 0.5f, DamageTypeEnum.Accident);
            Assert.True(Me.HitPoints < Me.MaxHitPoints);
            room.OnBonusSpawn(GameRoom.BonusTypeEnum.Medkit, at);
            var medkit = room.Bonuses.Last();
            RunGame(0.1f);
            Assert.True(medkit == null);
            Assert.Equal(Me.MaxHitPoints, Me.HitPoints);

            var grenades = Me.Grenades;
            room.OnBonusSpawn(GameRoom.BonusTypeEnum.Grenades, at);
            RunGame(0.1f);
            Assert.Equal(grenades + 1, Me.Grenades);

            var cooldown = Me.GetActualCooldown(WeaponSlotEnum.Primary);
            room.OnBonusSpawn(GameRoom.BonusTypeEnum.Berserk, at);
            RunGame(0.1f);
            Assert.True(Me.BodyEffects.HasFlag(BodyEffectEnum.Berserk));
            Assert.Equal(cooldown / StuffHolder.Stats.BerserkPower, Me.GetActualCooldown(WeaponSlotEnum.Primary), 4);

            room.OnBonusSpawn(GameRoom.BonusTypeEnum.Collect, at);
            RunGame(0.1f);
            Assert.Equal(1, Me.Score);

            // Nobody alive there: the pickup stays.
            Me.TakeDamage(null, Vector3.zero, 1, DamageTypeEnum.Accident);
            room.OnBonusSpawn(GameRoom.BonusTypeEnum.Medkit, at);
            RunGame(0.1f);
            Assert.True(room.Bonuses.Last() != null);

            // The master spawns pickups on bonus waypoints as the remaining time passes each 30 s.
            var count = room.Bonuses.Count;
            AdvanceServerClock(31);
            RunGame(0.1f);
            Assert.True(room.Bonuses.Count > count);
            Assert.Contains(room.Bonuses.Last().transform.position.x, new[] { -4f, 0f, 4f });
        }

        [Fact]
        public void AConquestFlagGoesToTheTeamThatHoldsItAndScoresForItEverySecond()
        {
            StartInHangar();
            var room = (ConquestRoom)Play(GameTypeEnum.Conquest);
            Respawn();
            var flag = room.Flags.Single();
            Assert.Equal(0, flag.Team);
            Assert.Equal(SideEnum.Neutral, flag.Side);

            // The player holds the flag; an enemy who comes near it is shot down.
            Me.Invulnerable = true;
            Assert.True(RunGame(15f, () =>
            {
                Soul.Instance.transform.position = flag.transform.position;
                foreach (var enemy in Bots.Where(o => o.Alive && o.Team != Me.Team && Vector2.Distance(o.Position, flag.transform.position) < 3))
                    enemy.TakeDamage(Me, Vector3.right, 10000, DamageTypeEnum.Sniper);
                return flag.Team == Me.Team;
            }));
            Assert.Equal(SideEnum.Ally, flag.Side);
            Assert.True(Me.Score >= 1);
            var score = room.ScoreTeam[Me.Team];
            RunGame(3f);
            Assert.InRange(room.ScoreTeam[Me.Team] - score, 2, 4);
            var shown = Main.Instance.Data.Get<string[]>("teams_score_text");
            Assert.Equal(room.ScoreTeam[Me.Team].ToString("0"), shown[1]);
        }

        #endregion


        #region Waypoints and pathfinding

        // 1 -> 2 -> 3 -> 6 along the ground (6 units) or 1 -> 4 -> 5 -> 6 over the top (about 14);
        // 7 only leads to 6, so nothing reaches it.
        const string Graph = @"<root>
<n id=""1"" x=""0"" y=""0"" ground=""true""><e>2</e><e>4</e></n>
<n id=""2"" x=""2"" y=""0"" ground=""true""><e>1</e><e>3</e></n>
<n id=""3"" x=""4"" y=""0"" ground=""true""><e>2</e><e>6</e></n>
<n id=""4"" x=""0"" y=""3"" ground=""false""><e>1</e><e>5</e></n>
<n id=""5"" x=""3"" y=""6"" ground=""true""><e>4</e><e>6</e></n>
<n id=""6"" x=""6"" y=""0"" ground=""true""><e>3</e><e>5</e></n>
<n id=""7"" x=""9"" y=""0"" ground=""true""><e>6</e></n>
</root>";

        static Map LoadMap(string key, string xml)
        {
            Resources.Register("Waypoints/" + key, new TextAsset(xml));
            var map = new Map { Key = key };
            map.Load();
            return map;
        }

        /// <summary>
        /// Runs the pathfinder frame by frame (its node choice runs on another thread and comes back
        /// in the next frame) and lists the waypoints it passes.
        /// </summary>
        static List<int> Walk(Map map, Pathfinder pathfinder, float seconds)
        {
            var passed = new List<int>();
            for (float t = 0; t < seconds; t += EngineLoop.FixedStep)
            {
                RunFrame();
                AsyncOperations.Update();
                pathfinder.Service();
                var node = map.WayPoints.FirstOrDefault(o => Vector2.Distance(o.Position, pathfinder.Position) < 0.01f);
                if (node != null && (passed.Count == 0 || passed.Last() != node.Id))
                    passed.Add(node.Id);
            }
            return passed;
        }

        [Fact]
        public void AStarTakesTheShorterWayHoldsAtTheGoalAndRefusesWhatNoEdgeReaches()
        {
            var map = LoadMap("astar", Graph);
            Assert.Equal(new[] { 2, 4 }, map.WayPoints.First(o => o.Id == 1).Edges.Select(o => o.Id));
            var pathfinder = new Pathfinder(map, 4f);
            pathfinder.Init(new Vector2(0.3f, 0.2f));

            Assert.False(pathfinder.SetDesiredPosition(new Vector2(9, 0)));
            Assert.False(pathfinder.IsDesiredNodeSet);
            Assert.True(pathfinder.SetDesiredPosition(new Vector2(6, 0.5f)));
            Assert.Equal(new[] { 1, 2, 3, 6 }, Walk(map, pathfinder, 4f));
            Assert.Equal(new Vector2(6, 0), pathfinder.Position);

            // A bot that stands on its goal is there (even where no edge leads back), and stays.
            var standing = new Pathfinder(map, 4f);
            standing.Init(new Vector2(9, 0));
            Assert.True(standing.SetDesiredPosition(new Vector2(9, 0.5f)));
            Assert.Equal(new[] { 7 }, Walk(map, standing, 1f));
            Assert.True(standing.SetDesiredPosition(new Vector2(6, 0)));
            Assert.Equal(new[] { 6 }, Walk(map, standing, 2f));
        }

        [Fact]
        public void WanderingFollowsEdgesAndTurnsBackOnlyAtADeadEnd()
        {
            var map = LoadMap("wander", Graph);
            var pathfinder = new Pathfinder(map, 6f);
            pathfinder.Init(new Vector2(9, 0));

            var passed = Walk(map, pathfinder, 20f);

            Assert.True(passed.Count > 8, string.Join(",", passed));
            Assert.Equal(7, passed[0]);
            for (int i = 1; i < passed.Count; i++)
                Assert.Contains(map.WayPoints.First(o => o.Id == passed[i - 1]).Edges, o => o.Id == passed[i]);
            for (int i = 2; i < passed.Count; i++)
            {
                if (passed[i] == passed[i - 2])
                    Assert.Single(map.WayPoints.First(o => o.Id == passed[i - 1]).Edges);
            }
        }

        #endregion
    }
}
