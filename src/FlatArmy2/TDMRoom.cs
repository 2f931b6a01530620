/*
 * Team deathmatch room in which every player's realScore is their team's summed personal score, so
 * GetCombatStats ranks whole teams together. For example, team 1 players scoring 5 and 7 both get
 * 12.
 */
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;

namespace DalriVex.FlatArmy2
{
	public class TDMRoom : GameRoom
	{
        public TDMRoom(string roomName, RoomOptions options)
            : base(roomName, options)
        {
        }

        protected override void FillScore(Character.EndGameStat stat)
        {
            // Seeding key 0 lets a player with team 0 look up a score of 0 instead of a missing
            // key.
            stat.teamScore = new System.Collections.Generic.Dictionary<int, int> {{0, 0}};
            stat.teamScore[1] = stat.players.Where(o => o.team == 1).Sum(o => o.scorePersonal);
            stat.teamScore[2] = stat.players.Where(o => o.team == 2).Sum(o => o.scorePersonal);
            foreach (var player in stat.players)
            {
                player.realScore = stat.teamScore[player.team];
            }
        }
    }
}
