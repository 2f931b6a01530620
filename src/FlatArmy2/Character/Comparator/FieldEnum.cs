/*
 * Fields the comparator works with.
 */
namespace DalriVex.FlatArmy2.Character.Comparator
{
    public enum FieldEnum
    {
        Dps,
        DamageRatio,
        Accuracy,
    }
}
