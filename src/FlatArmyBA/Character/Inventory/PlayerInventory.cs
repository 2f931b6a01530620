/*
 * Defines old-format inventory records. ArmorItem stores a numeric stuff id and resolves it to a
 * key string through a fixed table, and PlayerInventory holds the armor list and a weapon
 * dictionary. On load, the saved weapon dictionary is flattened into the Weapons list, which is
 * what CharacterData iterates. The file also declares a parameterless exception type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmyBA.Character.Inventory
{
	[Serializable]
	public class ArmorItem : BaseSaveObject
	{

        [SaveValue]
		public int StuffId;
        
        /// <summary>
        /// Built anew for every ArmorItem instance; ids 1 to 62 are covered, and any other id makes
        /// Key throw KeyNotFoundException.
        /// </summary>
        Dictionary<int, string> stuffDict = new Dictionary<int, string>() {
            { 1, "head1" },
            { 2, "head2" },
            { 3, "head3" },
            { 4, "head4" },
            { 5, "head5" },
            { 6, "head6" },
            { 7, "head7" },
            { 8, "head8" },
            { 9, "head9" },
            { 10, "head10" },
            { 11, "head11" },
            { 12, "head12" },
            { 13, "head13" },
            { 14, "head14" },
            { 15, "head15" },
            { 16, "body1" },
            { 17, "body2" },
            { 18, "body3" },
            { 19, "body4" },
            { 20, "body5" },
            { 21, "body6" },
            { 22, "body7" },
            { 23, "body8" },
            { 24, "body9" },
            { 25, "body10" },
            { 26, "body11" },
            { 27, "body12" },
            { 28, "body13" },
            { 29, "body14" },
            { 30, "body15" },
            { 31, "legs1" },
            { 32, "legs2" },
            { 33, "legs3" },
            { 34, "legs4" },
            { 35, "legs5" },
            { 36, "legs6" },
            { 37, "legs7" },
            { 38, "legs8" },
            { 39, "legs9" },
            { 40, "legs10" },
            { 41, "legs11" },
            { 42, "legs12" },
            { 43, "legs13" },
            { 44, "legs14" },
            { 45, "legs15" },

            { 46, "head16" },
            { 47, "body16" },
            { 48, "legs16" },

            { 49, "head17" },
            { 50, "head18" },
            { 51, "head19" },
            { 52, "head20" },
            { 53, "head21" },
            { 54, "head22" },
            { 55, "head23" },
            { 56, "head24" },
            { 57, "head25" },

            { 58, "legs25" },
            { 59, "body25" },
            { 60, "head26" },
            { 61, "legs26" },
            { 62, "body26" }
        };

		public ArmorItem():base()
		{
		}

		/// <summary>
		/// Sets only the id; the key table is already filled by the field initializer before this
		/// body runs.
		/// </summary>
		public ArmorItem(int stuffId)
		{
			this.StuffId = stuffId;
		}

		public string Key
		{
			get { return stuffDict[StuffId]; }
		}
		
	}

    public class PlayerInventory : BaseSaveObject
    {
        [SaveValue]
        public List<ArmorItem> Armors;

        /// <summary>
        /// Saved as a dictionary rather than as the Weapons list; the constructor leaves it null
        /// until loading fills it.
        /// </summary>
        [SaveValue]
        Dictionary<string, WeaponItem> weaponsDict;

        /// <summary>
        /// Converts weaponsDict back into list at the moment of loading from save file.
        /// </summary>
        public override void LoadFromJson(DalriVex.Center.SimpleJSON.JSONNode json)
        {
            base.LoadFromJson(json);
            // Relies on base loading to have set weaponsDict, since reading Values while it is
            // null throws. The list order follows the dictionary's enumeration, and the string
            // keys are dropped.
            Weapons = weaponsDict.Values.ToList();
        }

        public PlayerInventory()
        {
            // Both lists start empty, so a fresh inventory reports no items and fails
            // CharacterData.IsValid.
            Weapons = new List<WeaponItem>();
            Armors = new List<ArmorItem>();
        }

        public List<WeaponItem> Weapons { get; set; }
    }

    internal class ItemNotFoundException : System.Exception
    {
        public ItemNotFoundException() : base() { }
    }
}
