/*
 * Sends the bot to the flag handed over on entry. Once that flag is gone or belongs to the bot's
 * team, the bot heads for the nearest flag not on its team, or clears its destination when none
 * remains, and returns to MovingState.
 */
using UnityEngine;
using System.Linq;

namespace DalriVex.FlatArmy2
{
	[FSM.State("ConquestState")]
	public class ConquestState : MovingState
	{
		CaptureFlagInfo flag;

		public ConquestState(Pathfinder pathfinder, CombatBot bot) : base(pathfinder, bot)
		{
		}

		public override string Enter(string prevState, params object[] args)
		{
			flag = (CaptureFlagInfo)args[0];

			pathfinder.SetDesiredPosition(flag.transform.position, true);

			return string.Empty;
		}

		public override void Service()
		{
			base.Service();

			if (flag == null || flag.Team == bot.Team)
			{
				var room = Main.Instance.PhotonClient.CurrentRoom as ConquestRoom;
				// Distance is measured from the smoothed bot position. FirstOrDefault gives null
				// when every flag already belongs to the bot's team.
				var newFlag = room.Flags.OrderBy(o => Vector3.Distance(o.transform.position, bot.PositionSmooth)).FirstOrDefault(o => o.Team != bot.Team);
				
				if (newFlag != null)
				{
					pathfinder.SetDesiredPosition(newFlag.transform.position, true);
				}
				else 
				{
					pathfinder.ClearDesiredPosition();
				}
				
				
				Parent.ChangeState("MovingState");
			}
		}
	}
}
