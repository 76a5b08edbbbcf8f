/*
 * Runs a flat state machine keyed by StateId. States are registered once. Change exits the current
 * state, enters the new one, then notifies OnChange listeners with the new id. Update forwards to
 * the current state each time it is called, and nothing runs until the first Change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace QUALEREX.Usefully.StateMachine.EasyStateMashine
{
    public class StateMachine<StateId> 
    {
        public class StateChangeEvent : UnityEvent<StateId> { }

        public StateChangeEvent OnChange { get; } = new StateChangeEvent();

        private Dictionary<StateId, IState> states = new Dictionary<StateId, IState>();

        private IState current;
        private StateId currentStateId;

        /// <summary>
        /// A duplicate key is ignored without an error, so the first registration stays.
        /// </summary>
        public void Add(StateId key, IState state)
        {
            if (states.ContainsKey(key))
            {
                return;
            }
            states[key] = state;
        }

        public void Add(StateId key, Action onEnter, Action onUpdate, Action onEnd)
        {
            if (states.ContainsKey(key))
            {
                return;
            }

            states[key] = new StateByFunction(onEnter, onUpdate, onEnd);
        }

        public void Update()
        {
            if (current != null)
            {
                current.Update();
            }
        }

        public void Change(StateId key)
        {
            IState state;

            // An unknown key does nothing and leaves the current state active. Changing to the
            // current key exits and re-enters that state and fires OnChange again.
            if (states.TryGetValue(key, out state))
            {
                if (current != null)
                {
                    current.Exit();
                }
                current = state;
                this.currentStateId = key;
                current.Enter();
                OnChange?.Invoke(key);
            }
        }

        /// <summary>
        /// Returns default(StateId) before the first Change. Clear does not reset it, so it keeps
        /// reporting the last id.
        /// </summary>
        public StateId GetState()
        {
            return currentStateId;
        }

        /// <summary>
        /// Exits the current state, leaving none current, then removes every registered state and
        /// every OnChange listener.
        /// </summary>
        public void Clear()
        {
            if (current != null)
            {
                current.Exit();
                current = null;
            }
            states.Clear();
            OnChange.RemoveAllListeners();
        }
    }

}
