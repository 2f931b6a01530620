/*
 * A close-range chase of the same target. Instead of pathing to the enemy, the bot shuffles among
 * ground waypoints near it and swings its melee weapon every tenth of a second. It returns to
 * ChaseState once the target is more than one unit away or more than three swings have missed.
 */
using DalriVex.FSM;
using UnityEngine;
using System.Threading;
using System;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
	[State("MeleeState")]
	public class MeleeState : ChaseState
	{
		private int missCount;

		public MeleeState(Pathfinder pathfinder, CombatBot bot) : base(pathfinder, bot)
		{
		}

		[Timer(0.5f)]
		private void Chase()
		{
			var distance = Vector2.Distance(target.Position, bot.Position);
			if (!target.Alive)
			{
				Parent.ChangeState("MovingState");
				return;
			}

			if (distance > 1f || missCount > 3)
			{
				Parent.ChangeState("ChaseState", target);
				return;
			}

			// The three ground waypoints nearest the target are shuffled and one is picked. This
			// keeps the bot moving around the target rather than standing on it.
			var wayPoints = Main.Instance.PhotonClient.CurrentRoom.Map.WayPoints.Where(o => o.IsGround).OrderBy(o => Vector3.Distance(target.Position, o.Position));

			var destinationPoint = wayPoints.Take(3).OrderBy(o => Random.value).FirstOrDefault();
			pathfinder.SetDesiredPosition(destinationPoint.Position, true);
		}
		
		public override string Enter(string prevState, params object[] args)
		{
			// The miss counter starts over on each entry, so misses from an earlier melee do not
			// count.
			missCount = 0;
			return base.Enter(prevState, args);
		}

		public override void Service()
		{
			base.Service();
		}

		[Timer(0.1f)]
		protected override void ShootUpdate()
	{
			if (bot.CanShootNow(WeaponSlotEnum.Melee))
				{
					bot.Shoot(target, WeaponSlotEnum.Melee);
				
				var distance = Vector2.Distance(target.Position, bot.Position);

				// A swing made from beyond 0.6 units counts as a miss. At the fourth miss
				// (missCount 4), Chase sends the bot back to ChaseState.
				if (distance > 0.6f) {
						missCount++;
				}
			}
		}
	}
}
