/*
 * Bot controller for the tutorial. It adds TutorialBot NPCs and switches shooting, movement,
 * spawning and respawn on every bot it holds.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2
{
    public class TutorialBotController : BotController
    {
        public TutorialBotController(Client photonClient) : base(photonClient) {
        }

        public TutorialBot LastAdded {
            get {
                // Returns the bot with the lowest ID. First throws when there are no bots, and a
                // bot that is not a TutorialBot yields null.
                return Players.OrderBy(p => p.ID).First() as TutorialBot;
            }
        }

        /// <summary>
        /// Each bot is named "Enemy" and gets the character's level plus armor made from the room
        /// Elo and that level.
        /// </summary>
        public override void AddBot() {
            string name = "Enemy";
            Hashtable data;

            {
                data = new Hashtable() {
                    {"LVL", CharacterData.Instance.Info.Level.Value},
                };
            }

            Dictionary<ArmorSlotEnum, ArmorItem> armor = CombatBot.MakeArmor(photonClient.CurrentRoom.Elo, CharacterData.Instance.Info.Level.Value);

            foreach (KeyValuePair<ArmorSlotEnum, ArmorItem> pair in armor) {
                data.Add(PropertyEnum.Armor(pair.Key), pair.Value);
            }

            photonClient.AddNpc<TutorialBot>(name, data);
        }

        public void AllowShoot() {
            // The as cast yields null for any bot that is not a TutorialBot, so these loops expect
            // only TutorialBots in Players.
            foreach (NpcPlayer bot in Players) {
                (bot as TutorialBot).Shooting = TutorialBot.ShootingAbility.Allow;
            }
        }

        public void AllowMove() {
            foreach (NpcPlayer bot in Players) {
                (bot as TutorialBot).IsAbleToMove = true;
            }
        }

        public void AllowSpawn() {
            foreach (NpcPlayer bot in Players) {
                (bot as TutorialBot).IsAbleToSpawn = true;
            }
        }

        public void DoRespawn() {
            foreach (NpcPlayer bot in Players) {
                (bot as TutorialBot).DoRespawn();
            }
        }
    }
}
