/*
 * A single value, Unrestricted, which is also the default zero.
 */
namespace DalriVex.FlatArmy2
{
    public enum PurchaseRestrictionEnum
    {
        Unrestricted,
    }
}
