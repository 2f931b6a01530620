namespace DalriVex.FSM
{
    /// <summary>
    /// State of a StateMachine. A non-empty name returned by Enter or Event is the next state.
    /// </summary>
    public interface IState
    {
        string Name { get; }
        StateMachine Parent { get; set; }
        ZData Data { get; }

        string Enter(string prevState, params object[] args);
        string Event(string name, params object[] args);
        string Exit(string nextState, params object[] args);
        void Service();
    }
}
