/*
 * Gives a base class whose subclasses must implement all three IState callbacks.
 */
namespace QUALEREX.Usefully.StateMachine.EasyStateMashine
{
    public abstract class State : IState
    {
        public abstract void Enter();
        public abstract void Update();
        public abstract void Exit();
    }
}
