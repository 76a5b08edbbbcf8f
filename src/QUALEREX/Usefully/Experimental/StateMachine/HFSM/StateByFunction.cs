/*
 * Adapts three delegates into an IState for the hierarchical machine, so a state can be built from
 * lambdas. A delegate passed as null turns its call into a no-op, so any callback can be omitted.
 */
using System;

namespace QUALEREX.Usefully.Experimental.StateMachine.HFSM
{
	public class StateByFunction : IState
	{
		private Action onEnter;

		private Action onUpdate;

		private Action onExit;

		public StateByFunction(Action onEnter, Action onUpdate, Action onExit)
		{
			this.onEnter = onEnter;
			this.onUpdate = onUpdate;
			this.onExit = onExit;
		}

		public void Enter()
		{
			if (onEnter != null)
			{
				onEnter();
			}
		}

		public void Execute()
		{
			if (onUpdate != null)
			{
				onUpdate();
			}
		}

		public void Exit()
		{
			if (onExit != null)
			{
				onExit();
			}
		}
	}
}
