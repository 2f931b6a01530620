/*
 * An entry point that forwards straight to DeadState or MovingState, depending on whether the bot
 * is alive.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
	[State("IdleState")]
	public class IdleState : BaseBotState
	{
		public IdleState(Pathfinder pathfinder, CombatBot bot)
			: base(pathfinder, bot)
		{
		}
		
		public override string Enter(string prevState, params object[] args)
		{
			if (!bot.Alive)
			{
				Parent.ChangeState("DeadState");
			}
			else
			{
				Parent.ChangeState("MovingState");
			}
			
			return base.Enter(prevState, args);
		}
	}
}
