/*
 * Old-format weapon record that keeps a numeric stuff id and turns it into a key string through a
 * fixed table. That key is what conversion matches against the new stuff catalogue.
 */
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmyBA.Character.Inventory
{
	public class WeaponItem : BaseSaveObject
	{
        [SaveValue]
		public int StuffId;

        /// <summary>
        /// Entries are not in id order and include -10. Every instance builds its own copy, and a
        /// repeated id would make this initializer throw ArgumentException whenever a WeaponItem is
        /// constructed.
        /// </summary>
        Dictionary<int, string> stuffData = new Dictionary<int, string>()
        {
            {-10, "frag_grenade" },
            {1, "rifle1" },
            {63, "rifle12" },
            {2, "rifle2" },
            {3, "rifle3" },
            {11, "rifle9" },
            {4, "rifle8" },
            {5, "rifle4" },
            {6, "rifle5" },
            {8, "rifle10" },
            {9, "rifle_premium_3" },
            {10, "rifle6" },
            {12, "rifle_premium_2" },

            {15, "sniperrifle1" },
            {16, "sniperrifle2" },
            {18, "sniperrifle5" },
            {17, "sniperrifle11" },
            {26, "sniperrifle_premium_2" },
            {20, "sniperrifle10" },
            {22, "sniperrifle3" },
            {23, "sniperrifle4" },
            {19, "sniperrifle12" },
            {24, "sniperrifle6" },
            {25, "sniperrifle8" },

            {33, "shotgun1" },
            {27, "shotgun2" },
            {34, "shotgun4" },
            {38, "shotgun_premium_2" },
            {30, "shotgun8" },
            {29, "shotgun7" },
            {28, "shotgun3" },
            {35, "shotgun5" },
            {37, "shotgun6" },
            {31, "shotgun_premium_1" },
            {32, "shotgun_premium_3" },

            {39, "launcher1" },
            {40, "launcher2" },
            {41, "launcher3" },
            {44, "launcher6" },
            {48, "launcher10" },
            {66, "launcher11" },
            {42, "launcher4" },
            {43, "launcher5" },
            {46, "launcher8" },
            {50, "launcher_premium_2" },
            {49, "launcher_premium_1" },

            {53, "melee3" },
            {51, "melee1" },
            {52, "melee2" },
            {54, "melee4" },
            {59, "melee9" },
            {57, "melee7" },
            {55, "melee5" },
            {56, "melee6" },
            {58, "melee8" },
            {60, "melee_premium_1" },
            {61, "melee_premium_2" },
            {62, "melee_premium_3" }
        };

        /// <summary>
        /// A record made this way has StuffId 0, which is not in the table, so Key throws until the
        /// id is set.
        /// </summary>
        public WeaponItem() : base() { }

		public WeaponItem(int stuffId)
            : this()
		{
			this.StuffId = stuffId;
		}

		public string Key
		{
            // Looks up the table on each read; an id absent from it, such as 7 or 13, throws
            // KeyNotFoundException, which ConvertToNewData catches and logs for each item.
            get { return stuffData[StuffId]; }
		}
	}
}
