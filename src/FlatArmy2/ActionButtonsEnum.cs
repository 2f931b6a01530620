namespace DalriVex.FlatArmy2
{
    // The input controller raises Confirm for the accept button; Enter is the name menus use for it.
    public enum ActionButtonsEnum
    {
        Confirm,
        Cancel,
        Secondary,
        Advanced,
        Enter = Confirm,
    }
}
