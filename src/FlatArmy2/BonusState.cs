/*
 * Drives the bot toward the pickup bonus passed on entry, and drops back to MovingState once that
 * pickup is gone or cannot be reached.
 */
using UnityEngine;
using DalriVex.FSM;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
	[State("BonusState")]
	public class BonusState : MovingState
	{
		public MapPickupBonus target;
		
		public BonusState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{
		}
		
		[Timer(0.5f)]
		protected void UpdateExistTarget()
		{
			// Every half second the pathfinder is re-aimed at the pickup. A false return from
			// SetDesiredPosition is treated the same as a destroyed pickup.
			var isValidTarget = target != null &&
			                    target.gameObject != null &&
			                    pathfinder.SetDesiredPosition(target.transform.position);

			if (!isValidTarget)
			{
				Parent.ChangeState("MovingState"); 
				return;
			}
		}
		
		public override string Exit(string nextState, params object[] args)
		{
			pathfinder.ClearDesiredPosition();
			return base.Exit(nextState, args);
		}
		
		public override string Enter(string prevState, params object[] args)
		{
			// The pickup must be the first argument. An empty args array throws, and a value of
			// another type gives null, so the next timer tick leaves the state.
			target = args[0] as MapPickupBonus;
			return base.Enter(prevState, args);
		}
	}
}
