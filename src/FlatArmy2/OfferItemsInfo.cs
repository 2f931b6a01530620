/*
 * Saves an armor group string and a weapon id, defaulting to empty and -1.
 */
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    public class OfferItemsInfo : BaseSaveObject
    {
        [SaveValue]
        public string ArmoreGroup = string.Empty;

        [SaveValue]
        public int WeaponId = -1;
    }
}
