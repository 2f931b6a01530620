/*
 * Pursues the enemy passed on entry. Every half second it moves to an attack position when the
 * target is visible, or paths to the target otherwise. It then chooses between melee, a plain
 * attack, or leaving the chase. A separate one-second timer ends the chase at random. Exit clears
 * both the destination and the pathfinder's shooting target.
 */
using System;
using UnityEngine;
using DalriVex.FSM;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
	[State("ChaseState")]
	public class ChaseState : MovingState
	{
		public BasePlayer target;
		
		public ChaseState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{

		}

		[Timer(1f)]
		private void DontChaseTooLong()
		{
			// A 25% chance each second, which makes a chase last about four seconds on average.
			if (Random.value > 0.75f)
			{
				Parent.ChangeState("MovingState");
			}
		}

		[Timer(0.5f)]
		private void Chase()
		{
			// The primary weapon must exist, because the melee decision below reads its damage
			// type.
			if (target == null || target.GameObject == null || !target.Alive || bot.Weapons[WeaponSlotEnum.Primary] == null)
			{
				Parent.ChangeState("MovingState");
				return;
			}

			// Visibility is sampled before the search starts, so the callback acts on what the bot
			// saw when the search was requested.
			var canSee = CanSee(target);
			AsyncOperations.Invoke(
				() => canSee ? pathfinder.SetDesiredAttackPosition(target) : pathfinder.SetDesiredPosition(target.Position, true),
				canChase =>
				{
					// The search ran while the frames went on: a bot that has left the chase since
					// (it died) is not driven by it.
					if (Parent.StateName != Name)
					{
						return;
					}

					if (!canChase)
			{
						Parent.ChangeState("MovingState");
						return;
					}
					
					var distance = Vector2.Distance(target.Position, bot.Position);
					var botPrimarryWeaponType = bot.Weapons[WeaponSlotEnum.Primary].Item.StuffWeapon.DamageType;

					bool doMelee = false;
					// Launcher and sniper users sometimes switch to melee inside 2 units, since
					// those weapons suit close range poorly.
					if (botPrimarryWeaponType == DamageTypeEnum.Launcher || botPrimarryWeaponType == DamageTypeEnum.Sniper)
					{
						if (distance < 2 && Random.value > 0.7f)
						{
							doMelee = true; 
						}
					}
					
					if (distance < 1f)
					{
						doMelee = true;
					}
					
					// Advantage is clamped to 0.2..1 and used as the melee probability. For
					// example, Advantage 0.1 still gives a 20% chance. With a launcher at 1.5
					// units, doMelee first needs a roll above 0.7.
					var meleeChance = Mathf.Clamp(bot.Advantage, 0.2f, 1);
					if (doMelee && Random.Range(0f, 1f) < meleeChance)
					{
						Parent.ChangeState("MeleeState", target);
					}
			else if (bot.CurrentWeaponStuff.DamageType == DamageTypeEnum.Standard)
			{
						// Only a current weapon with Standard damage attacks from here. Other
						// weapon types do not fire from the chase callback.
						TryAttack(target);
					}
				});
		}
		
		public override string Exit(string nextState, params object[] args)
		{
			pathfinder.ClearDesiredPosition();
			pathfinder.ShootingTarget = null;
			return base.Exit(nextState, args);
		}
		
		public override string Enter(string prevState, params object[] args)
		{
			target = args[0] as BasePlayer;
			return base.Enter(prevState, args);
		}

		public override void Service()
		{
			// Draws a green debug line from the bot to the target, raised one unit.
			Debug.DrawLine(bot.Position + Vector2.up, target.Position + Vector2.up, Color.green, 0.1f);
			
			base.Service();
		}
	}
}
