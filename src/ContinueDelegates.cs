namespace DalriVex
{
    // The step forms a ContinuesPath accepts.
    public delegate void DContinueVoidAction();

    public delegate Statuses DContinueAction();

    public delegate Statuses DContinueActionWithPath(ContinuesPath path);
}
