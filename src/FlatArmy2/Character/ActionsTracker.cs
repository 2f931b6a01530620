using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
	/*
	 * Tracks character actions like free kill, 5x ownage and others
	 * 
	 * Return dictionary [ActionType, Dict[weaponId, value]] like
	 * {FreeKill : {-1, 1, AssaultAman : 1, AssaultAmanMK2 : 5, Revolver : 5}}
	 */
	public class ActionsTracker
	{
    /// <summary>
    /// Describe all action that didn't play when universal weapon selected
    /// </summary>
    public static ActionTypeEnum[] BothWeaponActions =
    {
      ActionTypeEnum.DamageTaken,
      ActionTypeEnum.PlayTime,
      ActionTypeEnum.Run,
      ActionTypeEnum.WinMatch
    };

    /// <summary>
    /// Maps a weapon id to the running total for one action type; id -1 holds values not tied to
    /// any weapon.
    /// </summary>
    public class ActionsByWeapons : Dictionary<int, float>
    {
      public override string ToString()
      {
        return "[ActionsByWeapons] " + Helper.ToStringCustomDict(this, ", ");
      }
    }
		
		// dictionary like {EnumActionTypes : {weaponId : value}}
		private Dictionary<ActionTypeEnum, ActionsByWeapons>  actionsByTypes
			= new Dictionary<ActionTypeEnum, ActionsByWeapons>();
    
		public ActionsTracker()
		{}
		
    /// <summary>
    /// Totals add up per type and weapon id; the first value for a new pair starts from zero.
    /// </summary>
    public void AddAction(ActionTypeEnum type, int weaponId, float value)
		{
			if (!actionsByTypes.ContainsKey(type))
			{
        actionsByTypes[type] = new ActionsByWeapons();
			}
			
			if (!actionsByTypes[type].ContainsKey(weaponId))
			{
				actionsByTypes[type][weaponId] = 0;
			}
			
			actionsByTypes[type][weaponId] += value;
		}

    /// <summary>
    /// Get action records grouped by weaponGroup and ActionType list
    /// </summary>
    public List<ActionRecord> GetFlattenRecords()
    {
      var records = new List<ActionRecord>();

      // A flat list with one record per pair of action type and damage group.
      foreach (var item in GetActionsByWeaponType())
      {
        foreach (var subItem in item.Value)
        {
          records.Add(new ActionRecord()
          {
            Type = item.Key,
            Group = subItem.Key,
            Value = subItem.Value
          });
        }
      }

      return records;
    }

    /// <summary>
    /// Get Action list grouped by weaponGroup
    /// </summary>
    public Dictionary<ActionTypeEnum, Dictionary<DamageTypeEnum, float>> GetActionsByWeaponType()
    {
      var result = new Dictionary<ActionTypeEnum, Dictionary<DamageTypeEnum, float>>();
      foreach (var item in actionsByTypes)
      {
        // if action array don't contains first action create him
        if (!result.ContainsKey(item.Key))
        {
          result[item.Key] = new Dictionary<DamageTypeEnum, float>();
        }

        // Weapon ids with no matching entry in StuffHolder.StuffWeapons, -1 among them, are left
        // out, so these totals can come out lower than GetTotalActions.
        foreach (var byWeapon in item.Value)
        {
          var currentWeapon = StuffHolder.StuffWeapons.FirstOrDefault(o => o.StuffId == byWeapon.Key);

          if (currentWeapon == null) continue;

          // dictionary the weapon group item dont exist
          if (!result[item.Key].ContainsKey(currentWeapon.DamageType))
          {
            result[item.Key][currentWeapon.DamageType] = 0;
          }

          result[item.Key][currentWeapon.DamageType] += byWeapon.Value;
        }
      }

      return result;
    }

    /// <summary>
    /// Get Action list grouped by weapons
    /// </summary>
		public Dictionary<ActionTypeEnum, ActionsByWeapons> GetActionsByWeapon()
		{
			// Hands out the live inner dictionary, so any change made by a caller changes the
			// tracker.
			return actionsByTypes;
		}

		public Dictionary<ActionTypeEnum, float> GetTotalActions()
    {
      var result = new Dictionary<ActionTypeEnum, float>();
      
      foreach (var item in actionsByTypes)
      {
        // check if the action dose not set to zero
        if (!result.ContainsKey(item.Key))
        {
          result[item.Key] = 0;
        }

        // Take value by weaponId -1
        if (BothWeaponActions.Contains(item.Key))
        {
          result[item.Key] += item.Value.Where(o => o.Key == -1).Sum(o => o.Value);
        }
        else
        {
          result[item.Key] += item.Value.Sum(o => o.Value);
        }
      }

      return result;
    }
	}
}
