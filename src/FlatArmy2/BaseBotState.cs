/*
 * Base for the bot's state-machine states: it holds the bot and the pathfinder passed to the
 * constructor. It also offers a weapon-choice routine and a nearest-first enemy query, which the
 * subclasses call from their timers.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FSM;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	[State("BaseBotState")]
	public class BaseBotState : State
	{
		protected CombatBot bot;
		protected Pathfinder pathfinder;

		public BaseBotState(Pathfinder pathfinder, CombatBot bot)
		{
			this.bot = bot;
			this.pathfinder = pathfinder;
		}
		
		/// <summary>
		/// Takes at most one action per call, in priority order: melee within 0.5 units, grenade
		/// between 3 and 5 units, reload with an empty magazine, otherwise primary fire if it is
		/// ready. For example, at distance 4 with the grenade not ready, it falls through to the
		/// ammo check.
		/// </summary>
		protected virtual void TryAttack(BasePlayer player)
		{
			var distance = Vector2.Distance(player.Position, bot.Position);
			if (distance <= .5f && bot.CanShootNow(WeaponSlotEnum.Melee))
			{
				bot.Shoot(player, WeaponSlotEnum.Melee);
			}
			else if (distance > 3f && distance < 5f && bot.CanShootNow(WeaponSlotEnum.Grenade))
			{
				bot.Shoot(player, WeaponSlotEnum.Grenade);
			}
			else if (bot.Ammo < 1)
			{
				bot.Reload();
			}
			else if (bot.CanShootNow(WeaponSlotEnum.Primary))
			{
				bot.Shoot(player, WeaponSlotEnum.Primary);
			}
		}
		
		protected List<BasePlayer> GetNearestEnemies(float maxDistance)
		{
			var nearestPlayers = new List<BasePlayer>();
			// The enemies are sorted nearest-first, so the first one beyond maxDistance ends the
			// search. The result therefore stays distance-ordered and is empty when no live,
			// hittable enemy is close enough.
			foreach (var player in bot.RoomReference.Players.Select(p => p.Value as BasePlayer).Where(p => p.Alive && p.CanHitBy(bot)).OrderBy(p => Vector2.Distance(bot.Position, p.Position)))
			{
				var distance = Vector2.Distance(player.Position, bot.Position);
				if (distance > maxDistance)
				{
					return nearestPlayers;
				}

				nearestPlayers.Add(player);
			}

			return nearestPlayers;
		}
	}
}
