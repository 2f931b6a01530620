/*
 * The values are explicit, 8 to 12, so casting one to int gives its layer number.
 */
namespace DalriVex.FlatArmy2
{
    // Unity layer numbers.
    public enum LayerEnum
    {
        Level = 8,
        Player = 9,
        Ragdoll = 10,
        Interactive = 11,
        Trash = 12,
    }
}
