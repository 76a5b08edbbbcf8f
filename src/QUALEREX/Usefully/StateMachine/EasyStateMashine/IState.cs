/*
 * Declares the enter, per-frame update and exit callbacks that the simple state machine calls.
 */
namespace QUALEREX.Usefully.StateMachine.EasyStateMashine
{
    public interface IState
    {
        void Enter();
        void Update();
        void Exit();
    }
}
