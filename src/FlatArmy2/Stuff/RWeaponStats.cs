/*
 * Keeps only Weapon_stats.csv rows whose key is in a fixed list of known weapons, and assigns each
 * kept weapon a slot from its damage type. It then appends a frag grenade defined in code and
 * stores the result in StuffHolder.StuffWeapons. Listed keys that end up with no row are logged as
 * a warning.
 */
using System.Collections.Generic;

using System.Linq;



using DalriVex.Center;

using DalriVex.FlatArmy2.Stuff;

using DalriVex.FlatArmy2.Character.Inventory;



namespace DalriVex.FlatArmy2.Stuff

{
	[RecieveFrom("Weapon_stats.csv")]

	class RWeaponStats : BaseReceiver

	{

		public override void Recieve (string data)

		{

			// A weapon in the data must be named here, or it is dropped with an error.
			var weaponKeys = new []{"melee7", "melee9", "shotgun9", "rifle4", "rifle_premium_3", "rifle7", "launcher5", "sniperrifle_premium_1", "sniperrifle2", "shotgun5", "sniperrifle3", "melee8", "sniperrifle6", "sniperrifle1", "sniperrifle11", "sniperrifle12", "rifle3", "launcher8", "rifle2", "melee_premium_2", "shotgun1", "rifle5", "shotgun2", "rifle9", "launcher1", "shotgun_premium_2", "melee_premium_1", "sniperrifle9", "melee3", "sniperrifle_premium_2", "shotgun8", "shotgun4", "rifle8", "melee5", "rifle10", "rifle6", "rifle1", "launcher10", "launcher_premium_1", "launcher7", "sniperrifle8", "launcher4", "launcher2", "launcher6", "shotgun3", "launcher3", "launcher9", "rifle_premium_2", "melee2", "melee_premium_3", "sniperrifle10", "shotgun_premium_3", "frag_grenade", "shotgun6", "rifle11", "sniperrifle7", "shotgun_premium_1", "sniperrifle5", "rifle_premium_1", "launcher_premium_2", "shotgun7", "sniperrifle4", "melee6", "melee1", "melee4", "rifle12", "launcher11", "exclusive_weapon_tier_1"};
            List<StuffWeapon> rows = new List<StuffWeapon>();
            foreach (var item in LoadData<StuffWeapon>(data))
			{
				if (!weaponKeys.Contains(item.Key))
				{
					UnityEngine.Debug.LogErrorFormat("[StuffHolder.LoadWeapons] recived not implemented weapon `{0}`", item.Key);
					continue;
				}
				// Melee weapons go to the melee slot and skip quests, hand grenades go to the
				// grenade slot, and every other damage type goes to the primary slot.
				if (item.DamageType == DamageTypeEnum.Melee)
				{
					item.Slot = WeaponSlotEnum.Melee;
					item.SkipQuest = true;
				}
				else if (item.DamageType == DamageTypeEnum.HandGrenade)
				{
					item.Slot = WeaponSlotEnum.Grenade;
				}
				else
				{
					item.Slot = WeaponSlotEnum.Primary;
				}
				rows.Add(item);
			}

            // The frag grenade is appended whether or not the data has one, with all of its values
            // set here.
            var fragGrenade = new StuffWeapon()
            {
                StuffId = -10,
                Key = "frag_grenade",
                DamageType = DamageTypeEnum.HandGrenade,
                Slot = WeaponSlotEnum.Grenade,
                BulletMass = 10.0f,
                BulletSpeed = 10.0f,
                Damage = 1.0f,
                Custom = 1.5f,
                SkipQuest = true
            };
            fragGrenade.Properties[EquipPropsEnum.AttackSpeed] = 1.0f;
            fragGrenade.Properties[EquipPropsEnum.MoveSpeed] = 1.0f;
            rows.Add(fragGrenade);
			// Lists the known keys missing from the result; the frag grenade is always added, so
			// it is never reported.
			var missed = weaponKeys.Except(rows.Select(o => o.Key)).ToList();
			if (missed.Count > 0)
			{
				UnityEngine.Debug.LogWarningFormat("[StuffHolder.LoadWeapons] items not recived from stuff: " + missed.ToStringCustom(", "));
			}
			StuffHolder.StuffWeapons = rows;
		}

	}

}
