/*
 * Declares the enter, per-update and exit callbacks that the hierarchical state machine calls on
 * each state.
 */
namespace QUALEREX.Usefully.Experimental.StateMachine.HFSM
{
    public interface IState
    {
        void Enter();
        void Execute();
        void Exit();
    }
}
