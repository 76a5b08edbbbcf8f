/*
 * Wraps three delegates as an IState, so the simple state machine can register a state made from
 * lambdas, as its Add overload that takes actions does. A null delegate makes its call a no-op, so
 * any callback can be left out.
 */
using System;

namespace QUALEREX.Usefully.StateMachine.EasyStateMashine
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

        public void Update()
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
