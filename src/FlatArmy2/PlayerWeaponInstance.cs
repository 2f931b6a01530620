/*
 * Holds together an inventory weapon item, its prefab info and its stat props, with no logic of
 * its own.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using DalriVex;
using DalriVex.FlatArmy2.Character.Inventory;


using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2
{
    public class PlayerWeaponInstance
    {
        public WeaponItem Item { get; set; }

        public WeaponPrefabInfo Info { get; set; }

        public StuffWeapon.Props Props { get; set; }
    }
}
