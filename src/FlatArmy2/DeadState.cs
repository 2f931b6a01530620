/*
 * Waits after death, then respawns the bot and hands control to MovingState.
 */
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	[State("DeadState")]
	public class DeadState : BaseBotState
	{
		public DeadState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{

		}
		
		public override string Enter(string prevState, params object[] args)
		{
			// The integer Random.Range excludes 3, so the delay is 1, 2 or 3 in AddTask's units.
			AddTask(1 + Random.Range(0, 3), CheckForRespawn);
			return string.Empty;
		}
		
		private void CheckForRespawn()
		{
			bot.DoRespawn();
			Parent.ChangeState("MovingState");
		}
	}
}
