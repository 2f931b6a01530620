/*
 * Runs one match room's lifecycle. OnNewGame moves the status from AwaitingStart to
 * WaitForOtherPlayers and loads the level prefab named by the "MapKey" room property. Service,
 * called each frame with a delta, then promotes the status to Started: at once when offline, and
 * once the "GS" room property says Started when online. While started it counts down to EndTime,
 * drives the level, spawns bonuses and ticks every named player. StartGame publishes EndTime and
 * GS as room properties for Service to read. When time runs out, OnEndGame hands the room to the
 * reward state, where GetCombatStats builds ranked statistics through the overridable FillScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace DalriVex.FlatArmy2
{
	public class GameRoom : Room
	{
		/// <summary>
		/// The byte value picks the prefab under InGameBonuses/. SpawnBonuses only draws 0–1 and
		/// SpawnBigBonuses only draws 2–3.
		/// </summary>
		public enum BonusTypeEnum : byte
		{
			Medkit = 0,
			Grenades = 1,
			Berserk = 2,
			Regeneration = 3,
			ClusterGrenade = 4,
			SpecialMedkit = 100,
			Collect = 255
		}
		
		public enum GameStatusEnum
		{
			AwaitingStart,
			WaitForOtherPlayers,
			Started,
			End,
			Leaving
		}
		
		private GameObject levelGameObject;
		/// <summary>
		/// Holds, for each spawn key, the countdown interval index at which that kind of bonus last
		/// spawned. SpawnItem compares it with the current index.
		/// </summary>
		protected Dictionary<string, int> bonusesIndexes;
		protected TimersManager timer;

		protected internal GameRoom(string roomName, RoomOptions options)
		    : base(roomName, options)
		{
		    GameStatus = GameStatusEnum.AwaitingStart;
		    Bonuses = new List<MapPickupBonus>();
		    bonusesIndexes = new Dictionary<string, int>();
			timer = new TimersManager(this);
		}
		
		public Client Client
		{
		    get { return LoadBalancingClient as Client; }
		}

		public LocalPlayer GameLocalPlayer
		{
		    get { return Client.LocalPlayer; }
		}
        
        public List<GamePlayer> GamePlayers
		{
		    get
		    {
                return Client.Players.Where(o => o is GamePlayer).Cast<GamePlayer>().ToList();
		    }
		}
        /// <summary>
        /// Seconds left until EndTime. It reaches zero or less once match time has run out, which
        /// is what Service checks to end the game.
        /// </summary>
        public float ElapsedTime
		{
		    get
		    {
		        return (float)(EndTime - ServerSettings.UtcNow).TotalSeconds;
		    }
		}
        
        public GameStatusEnum GameStatus { get; private set; }
        public DateTime EndTime { get; set; }
        public float Elo
        {
		    get
		    {
                return GetCustomProperty<float>("Elo", 0f);
		    }
	    }

	    public GameTypeEnum GameType
        {
	        get { return (GameTypeEnum) GetCustomProperty<int>("GameType", 0); }
        }

        public bool IsKillsGiveScore
        {
            get
            {
                switch (GameType)
                {
                    case GameTypeEnum.Tutorial:
                    case GameTypeEnum.Deathmatch:
                    case GameTypeEnum.TeamDeathmatch:
                    case GameTypeEnum.RatingDeathmatch:
                        return true;
                    default:
                        return false;
                }
            }
        }

	    /// <summary>
	    /// Rounded mean of the "LVL" property of local and remote players, where a null LVL counts
	    /// as 1. For example, levels 2, 3 and 5 give 3.33, which rounds to 3. It returns 1 when
	    /// there are no players.
	    /// </summary>
	    public int AvgLevel
	    {
		    get
		    {
			    if (Players == null || Players.Count == 0)
			    {
				    return 1;
			    }
			    var levels = Players
				    .Where(p => p.Value != null && (p.Value is RemotePlayer || p.Value is LocalPlayer))
				    .Where(p => p.Value.CustomProperties != null)
				    .Select(p => p.Value.CustomProperties["LVL"] != null ? (int) p.Value.CustomProperties["LVL"] : 1);
			    if (levels.Count() == 0)
			    {
				    return 1;
			    }
			    return Mathf.RoundToInt((float) levels.Average());
		    }
	    }

	    public Map Map 
        { 
            get; 
            protected set; 
        }
        
        public List<MapPickupBonus> Bonuses { get; set; }

        /// <summary>
        /// Room name plus "-" plus the "Hash" property, which defaults to 0. For example, a room
        /// named "r" with no Hash gives "r-0".
        /// </summary>
        public string GetHashedName()
        {
            return Name + "-" + GetCustomProperty<int>("Hash", 0).ToString();
        }
        
		public override void Service(float delta)
		{
			// The timer runs first, so tasks due this frame act before the status checks below.
			timer.Service();

			if (Main.Instance.IsOfflineMode)
			{
			    if (GameStatus == GameStatusEnum.WaitForOtherPlayers)
			    {
			        GameStatus = GameStatusEnum.Started;
                    Main.Send("start_respawn_process", this);
			    }
			}
			else
		    {
                // The default of 1 equals WaitForOtherPlayers, so a room without "GS" keeps
                // waiting. EndTime is rebuilt from the ticks that StartGame stored.
                if (GameStatus == GameStatusEnum.WaitForOtherPlayers && GetCustomProperty<int>("GS", 1) == (int) GameStatusEnum.Started)
                {
                    EndTime = new DateTime(GetCustomProperty<long>("EndTime", 0L));
                    GameStatus = GameStatusEnum.Started;
                    Main.Send("start_respawn_process", this);
                    Main.Send("local_player_join", this);
                }
			}
            
			if (GameStatus == GameStatusEnum.Started)
			{
				// OnEndGame sets the status to End. The level and bonuses still get this frame's
				// update, but the player loop below is then skipped.
				if (ElapsedTime <= 0)
				{
					OnEndGame();
				}
			    if (Level.Instance != null)
			    {
                    Level.Instance.Service();
			    }
				UpdateBonuses();
			}
			
			if (GameStatus != GameStatusEnum.End)
			{
				// Players with an empty nickname are skipped. Every other player is cast to
				// GamePlayer.
				foreach (var p in Players.Values)
				{
					if (string.IsNullOrEmpty(p.NickName)) 
                        continue;
                    
					((GamePlayer)p).Service(delta);
				}
			}
		}
        
        protected virtual void UpdateBonuses()
        {
			// No bonuses spawn while TutorialNeedRegistration is set.
			if (CharacterData.Instance.TutorialNeedRegistration)
			    return;
			
            SpawnBonuses();
			SpawnBigBonuses();
        }

        internal void StartGame(bool isTutorial = false)
        {
            // The end time is now plus MatchDuration seconds. A tutorial adds 24 hours, so its
            // timer does not end the game in practice.
            EndTime = ServerSettings.UtcNow + new TimeSpan(0, 0, StuffHolder.Stats.MatchDuration);
            if (isTutorial)
            {
	            EndTime += new TimeSpan(24, 0, 0);
            }
	    
            // EndTime is shared as ticks so other clients can rebuild the same DateTime in
            // Service.
            SetCustomProperties(new Hashtable
		    {
                {"EndTime", EndTime.Ticks},
                {"GS", (int)GameStatusEnum.Started},
                {"Opened", false}
            });
    	
    		Debug.LogWarning("ROOM CLOSED");
        }
        
        /// <summary>
        /// Spawns one bonus each time the countdown crosses an interval boundary. With interval 30
        /// and 95 seconds left, the index is 3; the first call only records it. At 89 seconds left
        /// the index is 2, which is below 3, so a bonus spawns and 2 is stored. If no free node
        /// exists, the index stays unchanged and the spawn is retried next frame. Every client
        /// advances its index, but only the master client sends the spawn.
        /// </summary>
        protected void SpawnItem(BonusTypeEnum type, string key, int interval)
        {
            var intervalIndex = (int)ElapsedTime / interval;
            if (!bonusesIndexes.ContainsKey(key))
            {
                bonusesIndexes.Add(key, intervalIndex);
            }
            if (bonusesIndexes[key] > intervalIndex)
            {
                var pos = GetBonusSpawnNode();
                if (pos != null)
                {
                    bonusesIndexes[key] = intervalIndex;
                    if (LoadBalancingClient.LocalPlayer.IsMasterClient)
                    {
                        (LoadBalancingClient as Client).SendBonusSpawn(type, pos.Position); 
                    }
                }
            }
        }
        
        public void SpawnBonuses()
        {
            // Random.Range with ints excludes the maximum, so this yields Medkit or Grenades.
            var type = (BonusTypeEnum)(byte)Random.Range(0, 2);
            SpawnItem(type, "bonus_spawn_time", 30);
        }

        public void SpawnBigBonuses()
        {
            // This yields Berserk or Regeneration.
            var type = (BonusTypeEnum)(byte)Random.Range(2, 4);
            SpawnItem(type, "big_bonus_spawn_time", 61);
        }
        
        /// <summary>
        /// Picks a random waypoint flagged IsBonus that is more than 1 unit from every existing
        /// bonus, or null if there is none. Null entries, such as destroyed pickups, are ignored.
        /// </summary>
        protected MapNode GetBonusSpawnNode()
        {
            var bonuses = Bonuses.Where(o => o != null);
			var positions = Map.WayPoints.Where(w => w.IsBonus && bonuses.All(b => Vector3.Distance(b.transform.position, w.Position) > 1)).OrderBy(w => Random.value);
            return positions.FirstOrDefault();
        }
        
        // Common methods
		public object GetCustomProperty(string key, object def = null)
		{
			if (CustomProperties.ContainsKey(key.ToString()))
			{
				return CustomProperties[key.ToString()];
			}
			return def;
		}
		
		/// <summary>
		/// Returns def when the key is missing or the stored value is not exactly T. For example,
		/// an int stored under "Elo" reads as 0f, because a boxed int is not a float.
		/// </summary>
		public T GetCustomProperty<T>(string key, T def = default(T))
		{
			if(CustomProperties.ContainsKey(key.ToString()))
			{
				if(CustomProperties[key.ToString()] is T)
				{
					return (T)CustomProperties[key.ToString()];
				}

				Debug.Log("wrong cast type " + CustomProperties[key].GetType());
				return def;
			}
			
			return def;
		}
		
		public void SetCustomProperty(string key, object value)
		{
		    SetCustomProperties(new Hashtable {{key, value}});
		}
		
        public virtual EndGameStat GetCombatStats()
		{
		   var stat = new EndGameStat()
			{
			    roomName = GetHashedName(),
			    mapKey = Map.Key,
			    gameType = GameType,
			    isOfflineMode = Main.Instance.IsOfflineMode,
			    isMaster = LoadBalancingClient.LocalPlayer.IsMasterClient,
			    actions = Main.Instance.PhotonClient.LocalPlayer.ActionsTrackerInst,
			    roomElo = Elo,
			    players = new List<EndGamePlayerStat>()
            };

			// Tutorial bots are left out only in Tutorial games. Anything that is not a GamePlayer
			// is skipped.
			foreach (var player in Players.Values.Where(p => !(p is TutorialBot) || GameType != GameTypeEnum.Tutorial).Where(o => o is GamePlayer).Cast<GamePlayer>())
			{
				var playerStat = player.GetStats();
				// True for a player the room expected: the squad's nicknames (JoinSquadRoomState).
				playerStat.isPlayWithFriend = ExpectedUsers != null && ExpectedUsers.Contains(player.NickName);
				
				stat.players.Add(playerStat);
				if (player.IsLocal)
				{
					stat.localPlayer = playerStat;
				}
			}

		    // Overrides set realScore here. The base version copies each player's personal score.
		    FillScore(stat);
            
			var winTeam = 0;
		    if (stat.teamScore != null)
		    {
                // Team 2 wins only with a strictly higher score, so a tie goes to team 1. When
                // teamScore is null, winTeam stays 0.
                winTeam = stat.teamScore[1] < stat.teamScore[2] ? 2 : 1;
		    }

		    // Ranks by realScore, then players on the winning team, then personal score, then
		    // whoever reached their score earlier.
		    stat.players = stat.players
			    .OrderByDescending(o => o.realScore)
			    .ThenByDescending(o => o.team == winTeam)
			    .ThenByDescending(o => o.scorePersonal)
			    .ThenBy(o => o.scoreChangeTime).ToList();

			return stat;
		}

        protected virtual void FillScore(EndGameStat stat)
        {
            foreach (var player in stat.players)
            {
                player.realScore = player.scorePersonal;
            }
        }

        #region Message
        
        public void OnBonusSpawn(BonusTypeEnum type, Vector2 position)
        {
            if (GameStatus != GameStatusEnum.Started)
                return;

            // The prefab path uses the numeric type, so Regeneration loads "InGameBonuses/3". The
            // object is placed 0.2 units above the given point inside the level.
            var bonusPrefab = Resources.Load<GameObject>(string.Format("InGameBonuses/{0}", (int) (byte) type));
            var bonusGo = Object.Instantiate(bonusPrefab);
            bonusGo.transform.SetParent(levelGameObject.transform);
            bonusGo.transform.localPosition = position + Vector2.up*0.2f;
            // Tracking the bonus keeps GetBonusSpawnNode from placing another bonus within 1 unit
            // of it.
            Bonuses.Add(bonusGo.GetComponent<MapPickupBonus>());
        }

		public void OnSpawnSpecialBonus(BonusTypeEnum type, Vector2 position, GamePlayer player, SpecialSkillData data)
		{
		    if (GameStatus != GameStatusEnum.Started)
		        return;

		    // Unlike OnBonusSpawn, this bonus is not added to Bonuses, so spawn-node selection
		    // does not avoid it. Value1 becomes its heal percent and Value2 its lifetime.
		    var bonusPrefab = Resources.Load<GameObject>(string.Format("InGameBonuses/{0}", (int) (byte) type));
		    var bonusGo = Object.Instantiate(bonusPrefab);
		    bonusGo.transform.SetParent(levelGameObject.transform);
		    bonusGo.transform.localPosition = position + Vector2.up*0.2f;
		    var bonus = bonusGo.GetComponent<SpecialMapPickupBonus>();
		    bonus.Player = player;
			bonus.HealPercent = data.Value1;
			bonus.TimeLife = data.Value2;
		}

		#endregion
		#region Events

		public void OnEndGame()
        {
            // The guard makes repeated calls from Service harmless once the game has ended.
            if (GameStatus == GameStatusEnum.End)
                return;

            GameStatus = GameStatusEnum.End;

            Level.Instance.OnRoomEnd();

		    Main.Instance.StateMachine.ChangeState("RewardState", this);
        }

		public void OnLeaveGame()
		{
		    // Leaving is not End, so Service keeps ticking players after this.
		    GameStatus = GameStatusEnum.Leaving;
		}

		public virtual void OnNewGame()
        {
            // Only a room still in AwaitingStart starts a new game. Later calls do nothing.
            if (GameStatus != GameStatusEnum.AwaitingStart)
                return;

            GameStatus = GameStatusEnum.WaitForOtherPlayers;

            BulletPool.Init();
            Bonuses = new List<MapPickupBonus>();
            
            try
            {
                LoadLevel();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                // A level that fails to load disconnects the client instead of leaving the room
                // half-built.
                Client.Disconnect();
            }
        }
        public virtual void LoadLevel()
        {
            // Removes any previously loaded level before building the new one.
            Object.Destroy(levelGameObject);
            
            var mapKey = GetCustomProperty<string>("MapKey", "null_map_name");
            Map = StuffHolder.Maps.FirstOrDefault(m => m.Key == mapKey);
            if (Map == null)
            {
                // The key must match a map in StuffHolder.Maps, and a prefab must exist under
                // Levels/_prefabs/ with the same key. Otherwise loading throws.
                throw (new Exception(string.Format("StuffManager dont have map: '{0}'", mapKey)));
            }
            
            var prefab = Resources.Load(string.Format("Levels/_prefabs/{0}", mapKey)) as GameObject;

            if (prefab == null)
            {
                throw (new Exception(string.Format("Level '{0}' prefab not found", mapKey)));
            }

            levelGameObject = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            levelGameObject.name = "Level_" + prefab.name;

            var level = levelGameObject.GetComponent<Level>();
            level.InitMap(Map);
            
			// The shader globals are set after InitMap and before "on_level_loaded" is sent.
			Shader.SetGlobalTexture("_LEVEL_CUT_MASK", Level.Instance.MaskTexture);
			Shader.SetGlobalTexture("_LEVEL_SHADOW_MASK", Level.Instance.ShadowTexture);
			Shader.SetGlobalVector("_LEVEL_TRANSFORM_CUT", Level.Instance.MaskVector);
	    
            Main.Send("on_level_loaded", this);
        }

	    #endregion
    }
}
