/*
 * Minimal state machine that stores states by the name of their runtime type and switches between
 * them, calling Exit on the old state before Enter on the new one.
 */
using System.Collections.Generic;

namespace DalriVex.FlatArmy2
{
	class SSMachine
	{
		SSMBaseState currentState;
		Dictionary<string, SSMBaseState> states = new Dictionary<string, SSMBaseState>();

		public void Add(SSMBaseState state)
		{
			// Dictionary.Add throws on a second state of the same type, and Parent is not set
			// here.
			states.Add(state.Name, state);
		}

		public void ChangeState(string key)
		{
			if (currentState != null)
			{
				currentState.Exit();
			}

			if (states.ContainsKey(key))
			{
				currentState = states[key];
				currentState.Enter();
			}
			else
			{
				throw new KeyNotFoundException(string.Format("State `{0}` not found", key));
			}
		}
	}

	class SSMBaseState
	{
		/// <summary>
		/// This is the full type name including its namespace, so ChangeState needs that exact
		/// string.
		/// </summary>
		public string Name { get { return GetType().ToString(); } }
		public SSMachine Parent { get; set; }

		public virtual void Enter() { }

		public virtual void Exit() { }

		protected void ChangeParentState(string state)
		{
			Parent.ChangeState(state);
		}
	}
}
