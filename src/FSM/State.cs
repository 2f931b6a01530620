/*
 * Base for state machine states. Each state holds a ZData store and an optional parent
 * StateMachine, and has Enter, Event and Exit hooks that return null by default. It reports its
 * name from a StateAttribute on its concrete type.
 */
using System;
using System.Collections.Generic;

namespace DalriVex.FSM
{
    /// <summary>
    /// Base class for all states of state machine.
    /// </summary>
    public abstract class State : TimersManager, IState
    {
        public State()
        {
            Data = new ZData();
        }

        public State(Dictionary<string, object> data) : this()
        {
            // this() first builds an empty ZData, which is then replaced by one made from the
            // given dictionary.
            Data = new ZData(data);
        }

        public StateMachine Parent { get; set; }
        public ZData Data { get; protected set; }

        public virtual string Enter(string prevState, params object[] args)
        {
            // The TimersManager timers are reset on every entry; an override that skips base.Enter
            // leaves them unreset.
            ResetTimers();
            return null;
        }

        public virtual string Event(string name, params object[] args)
        {
            return null;
        }

        public virtual string Exit(string nextState, params object[] args)
        {
            return null;
        }

        public override void Service()
        {
            base.Service();
        }

        public string Name
        {
            get
            {
                // The attribute is read by reflection from the runtime type on every access, so a
                // subclass without it throws here.
                StateAttribute attr = Attribute.GetCustomAttribute(GetType(), typeof(StateAttribute)) as StateAttribute;
                if (attr != null)
                    return attr.Name;
                throw new NullReferenceException("Seems you forgot to add attribute StateAttribute to the " + GetType().Name);
            }
        }
    }
    
    public class StateAttribute : Attribute
    {
        public StateAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
