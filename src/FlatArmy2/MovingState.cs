/*
 * The default roaming state, and the base of the chase, bonus, conquest and stay states. Its
 * timers run side by side. Target selection picks the nearest visible enemy in range and may start
 * a chase. Other timers divert the bot to nearby flags or bonuses, or set patrol points near the
 * map origin. ShootUpdate fires once a target has been held for a while. The pathfinder's
 * ShootingTarget carries the chosen enemy between the timers and the states.
 */
using DalriVex.FSM;
using UnityEngine;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
	[State("MovingState")]
	public class MovingState : BaseBotState
	{
		/// <summary>
		/// Set by target selection when the current target is visible. ShootUpdate attacks only
		/// while it is true.
		/// </summary>
		private bool canShoot;
		/// <summary>
		/// Seconds the current target has been hittable. It grows by 0.1 on each ShootUpdate tick
		/// and resets when there is no hittable target.
		/// </summary>
		private float canSeeDuration;

		protected readonly float shootDistance = 10;
		protected readonly float chaseDistance = 6;
		protected readonly float stopCooldown = 15f;
		protected readonly float targetingDuration = 1f;

		private const float maxDistanseToBonus = 10f;
		private const float maxDistanseToFlag = 5f;

		public MovingState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{

		}

		
		
		[Timer(0.5f)]
		protected void SelectTargetUpdate()
		{
			if (Main.Instance.PhotonClient == null || Main.Instance.PhotonClient.CurrentRoom == null) return;
			
			var nearestEnemies = GetNearestEnemies(shootDistance);
			// A target that is still in range and still visible is kept, so the bot does not
			// switch enemies on every tick.
			if (pathfinder.ShootingTarget != null && nearestEnemies.Contains(pathfinder.ShootingTarget))
			{
				canShoot = CanSee(pathfinder.ShootingTarget);
				if (canShoot)
				{
				return;
			}
			}
			
			// While chasing or in melee, the chase owns its target, so no new one is picked here.
			if (Parent.StateName == "ChaseState" || Parent.StateName == "MeleeState")
			{
				return;
			}
			
			var hasNoTarget = true;
			foreach (var player in nearestEnemies)
			{
				if (CanSee(player))
					{
						hasNoTarget = false;
					pathfinder.ShootingTarget = player;
					canShoot = true;
					// In ConquestState the bot aims at enemies but keeps heading for the flag. In
					// other states, an enemy closer than 6 units starts a chase.
					if (Parent.StateName != "ConquestState")
					{
						var distance = Vector2.Distance(player.Position, bot.Position);
						if (distance < chaseDistance)
						{
							Parent.ChangeState("ChaseState", player);
						}
					}
					break;
				}
			}

			if (hasNoTarget)
			{
				pathfinder.ShootingTarget = null;
			}
		}

		[Timer(0.8f)]
		protected void SpecialsActionsUpdate()
		{
			// Restricts the flag diversion to plain MovingState, since subclasses share this
			// method.
			if (Parent.StateName != "MovingState")
					{
						return;
					}
			if (Main.Instance.PhotonClient.CurrentRoom != null && Main.Instance.PhotonClient.CurrentRoom as ConquestRoom != null)
				{
					var room = Main.Instance.PhotonClient.CurrentRoom as ConquestRoom;
					var flag = room.Flags.OrderBy(o => Vector3.Distance(o.transform.position, bot.PositionSmooth)).FirstOrDefault(o => o.Team != bot.Team);
					
				// The capture reach grows with Advantage, clamped to 0.3..1 and scaled by 5. So
				// Advantage 0.5 gives 2.5 units, and an Advantage of 1 or more gives 5.
				var flagRadius = Mathf.Clamp(bot.Advantage, 0.3f, 1f)*maxDistanseToFlag;

				if (flag != null && Vector3.Distance(bot.PositionSmooth, flag.transform.position) < flagRadius)
					{
						Parent.ChangeState("ConquestState", flag);
					}
				}
		}

		[Timer(2f)]
		private void LongTimer()
		{
			// In team deathmatch rooms, a bot with no target picks a new patrol point within 5
			// units of the map origin every two seconds.
			if (Main.Instance.PhotonClient.CurrentRoom != null && Main.Instance.PhotonClient.CurrentRoom as TDMRoom != null && pathfinder.ShootingTarget == null)
			{
								MoveToPosition(Vector2.zero, 5f);
					}
			}

		private void MoveToPosition(Vector2 patrolPosition, float radius)
			{
			// Ground waypoints within radius of patrolPosition. One of them is drawn at random
			// below, and the destination stays unchanged when none is that close.
			var wayPoints = Main.Instance.PhotonClient.CurrentRoom.Map.WayPoints.Where(o => o.IsGround).OrderBy(o => Vector3.Distance(patrolPosition, o.Position)).Where(o => Vector3.Distance(patrolPosition, o.Position) <= radius);

			var destinationPoint = wayPoints.OrderBy(o => Random.value).FirstOrDefault();
			if (destinationPoint != null)
			{
				var destination = destinationPoint.Position;
				pathfinder.SetDesiredPosition(destination, true);

				Debug.DrawLine(bot.Position, destination, Color.blue, 3f);
			}
		}

		[Timer(0.5f)]
		protected void BonusUpdate()
			{
				if (Parent.StateName != "MovingState")
				{
					return;
				}

			var bonus = Main.Instance.PhotonClient.CurrentRoom.Bonuses.Where(o => o != null && o.gameObject != null).OrderBy(o => Vector3.Distance(o.transform.position, bot.Position)).FirstOrDefault();

			// Uses the same Advantage scaling as the flag reach, but over 10 units. For example,
			// Advantage 0.2 clamps to 0.3 and gives 3 units.
			var bonusRadius = Mathf.Clamp(bot.Advantage, 0.3f, 1f) * maxDistanseToBonus;
			
			if (bonus != null && Vector3.Distance(bonus.transform.position, bot.Position) <= bonusRadius)
				{
				Parent.ChangeState("BonusState", bonus);
					return;
		}
			}

		[Timer(0.1f)]
		protected virtual void ShootUpdate()
		{
			// An empty magazine on a bot with a primary weapon takes priority over attacking.
			if (bot.Weapons[WeaponSlotEnum.Primary] != null && bot.Ammo < 1)
			{
				bot.Reload();
				return;
			}

			if (pathfinder.ShootingTarget != null && pathfinder.ShootingTarget.CanHitBy(bot))
				{
					canSeeDuration += 0.1f;
				// Firing starts only after the target has been hittable for more than
				// targetingDuration (one second), which is about ten ticks of 0.1.
				if (canSeeDuration > targetingDuration && canShoot)
					{
						TryAttack(pathfinder.ShootingTarget);
							}
						}
						else
						{
							canSeeDuration = 0;
						}
					}

		[Timer(0.2f)]
		protected virtual void SpeedUpdate()
		{
			pathfinder.Speed = bot.MaxPlayerSpeed;
					}

		public override void Service()
		{
			pathfinder.Service();

			base.Service();
				}

		protected bool CanSee(BasePlayer player)
		{
			var direction = player.Position - bot.Position;
			var distance = direction.magnitude;
			direction.Normalize();
			
			// Line of sight: true when no level geometry lies on a ray from the gun barrel,
			// pointed along the bot-to-target direction and as long as that distance. Other
			// players never block it.
			return !Physics.Raycast(bot.GunBarrelPosition, direction, distance, Helper.GetLayerMask(LayerEnum.Level));
		}
	}
}
