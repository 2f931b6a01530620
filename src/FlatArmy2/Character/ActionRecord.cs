/*
 * Holds one flattened action total: the action type, the damage-type group of the weapons it came
 * from, and the summed value.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
	public class ActionRecord
	{
		public ActionRecord() { }
      
		public ActionTypeEnum Type { get; set; }

    /// <summary>
    /// Damage weapon type group
    /// </summary>
		public DamageTypeEnum Group { get; set; }
		public float Value { get; set; }

    public override string ToString()
    {
      return String.Format("[ActionRecord] {0} {1} {2}", Group, Type, Value);
    }
	}
}
