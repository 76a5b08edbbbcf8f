/*
 * Runs a hierarchical state machine keyed by state ids and transition ids. States, transitions and
 * child machines are registered first. Each Execute then updates the current state and afterwards
 * the active child, which is the machine registered under the current state id. Nothing is current
 * until the first Execute enters the entry state, so that state must be registered by then.
 * ChangeState and Transit look first in this machine's own tables and pass an unknown id down to
 * the active child, so a request can reach deeper levels. Leaving a state exits its active child
 * before the state itself.
 */
using System;
using System.Collections.Generic;

namespace QUALEREX.Usefully.Experimental.StateMachine.HFSM
{
    /// <summary>
    /// StateId and TransitId are used as dictionary keys and compared with Equals, so they need
    /// consistent equality and hashing.
    /// </summary>
    public class StateMachine<StateId, TransitId>
    {
        /// <summary>
        /// Checked against stateTable only when Entry runs, not when the machine is built.
        /// </summary>
        private StateId entryStateId;
        private StateId currentStateId;
        private IState currentState;

        private Dictionary<StateId, IState> stateTable = new Dictionary<StateId, IState>();

        private Dictionary<TransitId, Transit<StateId, TransitId>> transitTable
          = new Dictionary<TransitId, Transit<StateId, TransitId>>();

        // ポリモフィズムによる階層状態機械を実現
        private Dictionary<StateId, StateMachine<StateId, TransitId>> childStateMachineTable = new Dictionary<StateId, StateMachine<StateId, TransitId>>();
        /// <summary>
        /// Reassigned by every ChangeState and Entry. It is null while the current state has no
        /// registered child.
        /// </summary>
        private StateMachine<StateId, TransitId> currentSubStateMachine;

        /// <summary>
        /// ステートマシン構築
        /// </summary>
        /// <param name="entryStateId">入り口となるステートをEnum指定</param>
        public StateMachine(StateId entryStateId)
        {
            this.entryStateId = entryStateId;
        }

        // 更新
        public void Execute()
        {
            // 親ステートマシン、子ステートマシンの順に実行
            if (currentState != null)
            {
                currentState.Execute();
            }
            else
            {
                Entry(); // Exit() で currentState が null となると ChangeState されるまで machine が止まるのでそれを防止
            }

            // On the first call, Entry has just entered the entry state without executing it, but
            // a child registered for it is entered and executed in the same call.
            if (currentSubStateMachine != null)
            {
                currentSubStateMachine.Execute();
            }
        }

        // ステート登録
        public void AddState(StateId stateId, IState state)
        {
            // A duplicate id throws instead of replacing the state already registered.
            if (stateTable.ContainsKey(stateId))
            {
                throw new InvalidOperationException("already exists stateId. " + stateId);
            }

            stateTable[stateId] = state;
        }

        // 遷移登録
        public void AddTransit(TransitId transitId, StateId from, StateId to)
        {
            // Both ends must already be states of this machine, so AddState has to come before
            // AddTransit. A transit cannot name a state that only a child machine holds.
            if (!stateTable.ContainsKey(from))
            {
                throw new InvalidOperationException("not exists state. " + from);
            }

            if (!stateTable.ContainsKey(to))
            {
                throw new InvalidOperationException("not exists state. " + to);
            }

            if (transitTable.ContainsKey(transitId))
            {
                throw new InvalidOperationException("already exists transition. " + transitId);
            }

            transitTable[transitId] = new Transit<StateId, TransitId>(transitId, from, to);
        }

        // サブステートマシン登録
        public void AddSubStateMachine(StateId stateId, StateMachine<StateId, TransitId> stateMachine)
        {
            // Only direct self-registration is rejected. The key is not checked against
            // stateTable, and a child stored under an id that never becomes current never runs.
            if (this == stateMachine)
            {
                throw new InvalidOperationException("invalid sub statemachine added. same self. " + stateId);
            }

            if (childStateMachineTable.ContainsKey(stateId))
            {
                throw new InvalidOperationException("already exists sub statemachine. " + stateId);
            }

            childStateMachineTable[stateId] = stateMachine;
        }

        // ステート変更
        public bool ChangeState(StateId stateId)
        {
            IState state;

            // An id unknown here goes only to the active child. The result is false when there is
            // no active child or when no machine below knows the id.
            if (!stateTable.TryGetValue(stateId, out state))
            {
                var result = false;

                if (currentSubStateMachine != null)
                {
                    result = currentSubStateMachine.ChangeState(stateId);
                }

                return result;
            }

            // Exit runs even when stateId is already current, so changing to the current state
            // exits and re-enters it and restarts its child.
            Exit();

            currentStateId = stateId;
            currentState = state;

            currentState.Enter();

            StateMachine<StateId, TransitId> childStateMachine;

            // The active child machine is the one registered for the new state, or none.
            currentSubStateMachine = null;
            // The child's Entry starts it again at its own entry state, whichever state it was in
            // before.
            if (childStateMachineTable.TryGetValue(currentStateId, out childStateMachine))
            {
                currentSubStateMachine = childStateMachine;
                currentSubStateMachine.Entry();
            }

            return true;
        }

        // 状態遷移適用
        public bool Transit(TransitId transitId)
        {
            Transit<StateId, TransitId> transit;

            // Unknown transit ids go down to the active child, in the same way as in ChangeState.
            if (!transitTable.TryGetValue(transitId, out transit))
            {
                var result = false;

                if (currentSubStateMachine != null)
                {
                    result = currentSubStateMachine.Transit(transitId);
                }

                return result;
            }

            // 遷移元が違う遷移は適用しない
            if (!transit.From.Equals(currentStateId))
            {
                // A transit found here whose source does not match returns false without being
                // retried in the child, even if the child has a transit with the same id.
                return false;
            }

            return ChangeState(transit.To);
        }

        // 入り口に登録したステートに変更する
        private void Entry()
        {
            IState state;

            if (!stateTable.TryGetValue(entryStateId, out state))
            {
                // エントリー作成忘れはちゃんとエラーにする
                throw new InvalidOperationException("no set entry state!");
            }

            Exit();

            currentStateId = entryStateId;
            currentState = state;

            currentState.Enter();

            // The child machine registered for the entry state, if any, starts at its own entry state.
            childStateMachineTable.TryGetValue(entryStateId, out currentSubStateMachine);
            // TryGetValue writes null when the entry state has no child, so the previous active
            // child is dropped as well.
            if (currentSubStateMachine != null)
            {
                currentSubStateMachine.Entry();
            }
        }

        /// <summary>
        /// Exits depth-first: the active child, and through it its own children, before this
        /// machine's state. currentSubStateMachine is left set here and is replaced by the next
        /// ChangeState or Entry.
        /// </summary>
        private void Exit()
        {
            if (currentState != null)
            {
                if (currentSubStateMachine != null)
                {
                    currentSubStateMachine.Exit();
                }

                currentState.Exit();
            }

            // nullの状態をなくすために追加
            currentState = null;
        }
    }
}
