using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using ExitGames.Client.Photon;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The master client's bots: while a match runs it fills the room with bots up to the room's
    /// player limit, one a second, and takes one out while the room holds more. The tutorial adds
    /// its own bots; there are none without a level or with the DisableBotSpawn option.
    /// </summary>
    public class BotController
    {
        protected Client photonClient;
        private float nextCheckTime;
        private int addedCount;

        public BotController(Client photonClient)
        {
            this.photonClient = photonClient;
        }

        public IEnumerable<NpcPlayer> Players
        {
            get { return photonClient.CurrentRoom.Players.Values.OfType<NpcPlayer>().ToList(); }
        }

        public void Service()
        {
            var room = photonClient.CurrentRoom;
            if (Options.DisableBotSpawn || Level.Instance == null || Time.time < nextCheckTime || !photonClient.LocalPlayer.IsMasterClient || room.GameType == GameTypeEnum.Tutorial)
            {
                return;
            }
            nextCheckTime = Time.time + 1f;
            if (room.Players.Count < room.MaxPlayers)
            {
                AddBot();
            }
            else if (room.Players.Count > room.MaxPlayers)
            {
                photonClient.RemoveNpc(Players.FirstOrDefault());
            }
        }

        /// <summary>
        /// A bot at the room's average level, on the smaller team in a team game, with common
        /// armour and a random common weapon for each slot; its difficulty (also its advantage) is
        /// drawn from the configured range.
        /// </summary>
        public virtual void AddBot()
        {
            var room = photonClient.CurrentRoom;
            var level = room.AvgLevel;
            var difficulty = StuffHolder.BotConfig.BotDifficulty.GetValue(Random.value);
            var team = 0;
            if (Helper.IsTeamGametype(room.GameType))
            {
                var players = room.GamePlayers;
                team = players.Count(p => p.Team == 1) <= players.Count(p => p.Team == 2) ? 1 : 2;
            }
            var props = new Hashtable
            {
                { PropertyEnum.Level, level },
                { PropertyEnum.Team, team },
                { PropertyEnum.Difficulity, difficulty },
                { PropertyEnum.Advantage, difficulty },
            };
            float maxHealth = StuffHolder.Stats.MaxHealth + StuffHolder.Stats.MaxHealthPerLevel * (level - 1);
            foreach (var pair in CombatBot.MakeArmor(room.Elo, level))
            {
                props[PropertyEnum.Armor(pair.Key)] = pair.Value;
                maxHealth += pair.Value.GetArmorPropsFull()[EquipPropsEnum.MaxHealth];
            }
            props[PropertyEnum.MaxHealth] = (int)maxHealth;
            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                var stuff = StuffHolder.StuffWeapons.Where(o => o.Slot == slot && o.Rarity == Rarity.Common).OrderBy(o => Random.value).FirstOrDefault();
                if (stuff != null)
                {
                    var weapon = WeaponItem.Create(stuff.StuffId, 0f, level);
                    props[PropertyEnum.Weapon(slot)] = weapon;
                    props[PropertyEnum.WeaponProps(slot)] = weapon.GetWeaponPropsFull();
                }
            }
            photonClient.AddNpc<CombatBot>("Bot " + ++addedCount, props);
        }
    }
}
