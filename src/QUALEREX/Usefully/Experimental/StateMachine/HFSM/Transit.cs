/*
 * Holds one registered transition of the hierarchical machine: its id, source state and target
 * state, which can be set only through the constructor.
 */
namespace QUALEREX.Usefully.Experimental.StateMachine.HFSM
{
    public class Transit<StateId, TransitId>
    {
        public TransitId Id { get; private set; }
        public StateId From { get; private set; }
        public StateId To { get; private set; }

        public Transit(TransitId transitId, StateId from, StateId to)
        {
            Id = transitId;
            From = from;
            To = to;
        }
    }
}
