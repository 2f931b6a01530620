using System;
using System.Collections.Generic;

namespace DalriVex.FSM
{
    /// <summary>
    /// Finite state machine: states are kept by name, one of them is current.
    /// </summary>
    public class StateMachine
    {
        private readonly Dictionary<string, IState> _states = new Dictionary<string, IState>();
        private IState _current;

        public string StateName
        {
            get { return _current == null ? null : _current.Name; }
        }

        public void Add(IState state)
        {
            state.Parent = this;
            _states[state.Name] = state;
        }

        /// <summary>
        /// Leaves the current state and enters the named one. The new state is current before its
        /// Enter runs, so Enter may change the state again.
        /// </summary>
        public void ChangeState(string name, params object[] args)
        {
            IState next;
            if (!_states.TryGetValue(name, out next))
                throw new ArgumentException("Unknown state " + name);
            var prevName = StateName;
            if (_current != null)
                _current.Exit(name, args);
            _current = next;
            var result = next.Enter(prevName, args);
            if (!string.IsNullOrEmpty(result))
                ChangeState(result);
        }

        public void Event(string name, params object[] args)
        {
            if (_current == null)
                return;
            var result = _current.Event(name, args);
            if (!string.IsNullOrEmpty(result))
                ChangeState(result);
        }

        public void Service()
        {
            if (_current != null)
                _current.Service();
        }
    }
}
