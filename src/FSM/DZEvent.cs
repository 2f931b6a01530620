namespace DalriVex.FSM
{
    /// <summary>
    /// Listener of a named event of the EventManager.
    /// </summary>
    public delegate void DZEvent(ZEventArgs args);
}
