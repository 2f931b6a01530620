/*
 * Three shake kinds; Recoil is zero and therefore the default.
 */
namespace DalriVex.FlatArmy2
{
    public enum ShakeTypes
    {
        Recoil,
        Explosion,
        SniperRecoil,
    }
}
