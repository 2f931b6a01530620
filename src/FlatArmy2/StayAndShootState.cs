/*
 * Makes the bot sit while it is in this state. It returns to MovingState after four seconds, or as
 * soon as no enemy within shooting range is visible.
 */
using System;
using UnityEngine;
using DalriVex.FSM;
using System.Linq;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
	[State("StayAndShootState")]
	public class StayAndShootState : MovingState
	{
		float enterTime;
		readonly float stopMaxTime = 4f; 
		
		public StayAndShootState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{

		}

		public override string Enter(string prevState, params object[] args)
		{
			enterTime = Time.time;
			bot.Sit = true;
			return base.Enter(prevState, args);
		}
		
		public override string Exit(string nextState, params object[] args)
		{
			// Undoes the Sit set in Enter, whichever check ends the state.
			bot.Sit = false;
			return base.Exit(nextState, args);
		}
		
		[Timer(1f)]
		protected void CheckEnemies()
		{
			var isEnemyClose = GetNearestEnemies(shootDistance).Any(p => CanSee(p));
			if (!isEnemyClose)
		{
				Parent.ChangeState("MovingState");
			}
		}

		public override void Service()
		{
			// enterTime is stored on each entry, so the four-second limit restarts every time the
			// state is entered.
			if (Time.time > enterTime + stopMaxTime)
			{
				Parent.ChangeState("MovingState");
			}
			
			base.Service();
		}
	}
}
