namespace DalriVex.FlatArmy2
{
    // An item that can carry a "new" mark in the interface.
    public interface INotification
    {
        bool IsShowNotification { get; set; }
    }
}
