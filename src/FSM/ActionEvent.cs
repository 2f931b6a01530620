namespace DalriVex.FSM
{
    /// <summary>
    /// Listener of a named event that needs no arguments.
    /// </summary>
    public delegate void ActionEvent();
}
