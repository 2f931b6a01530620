/*
 * Saved skill as an Id and a Level, resolved lazily to its StuffSkill definition in
 * StuffHolder.Skills. The level scales the definition's two values into Value and Value1, which
 * feed the display text and the SpecialSkillData handed out by GetSpecialSkillData.
 * SpecialSkillDataDictionary then keys such data by special skill type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DalriVex.FlatArmy2.Stuff;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;

namespace DalriVex.FlatArmy2.Character
{
    [Serializable]
    public class SkillItem : BaseSaveObject
    {
        [SaveValue]
        public int Level;
        [SaveValue]
        public int Id;

        StuffSkill stuff;

        /// <summary>
        /// Scales the definition's Value1 by the level, e.g. Value1 2.5 at level 3 gives 7.5;
        /// Value1 below does the same with Value2.
        /// </summary>
        public float Value
        {
            get
            {
                return Stuff.Value1 * Level;
            }
        }
        public float Value1
        {
            get
            {
                return Stuff.Value2 * Level;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return Level >= Stuff.MaxLevel;
            }
        }

        /// <summary>
        /// Cached after the first successful lookup; if no definition has this Id the lookup
        /// repeats on every read and returns null, and the members that dereference Stuff then
        /// throw NullReferenceException.
        /// </summary>
        public StuffSkill Stuff
        {
            get
            {
                if (stuff == null)
                {
                    stuff = StuffHolder.Skills.FirstOrDefault(o => o.Id == Id);
                }
                return stuff;
            }
        }
        public string DisplayName
        {
            get
            {
                // For GiveWeapon the raw Value1 is shown unscaled, since Icon uses it as a weapon
                // stuff id.
                if (Stuff.Type == EquipPropsEnum.GiveWeapon)
                {
                    return StuffSkill.GetPropDesc(Stuff.Type, Stuff.Value1);
                }

                if (Stuff.SpecialType != SpecialSkillEnum.None)
                {
                    return L._(Stuff.SpecialType.ToString());
                }

                // Max keeps the text from showing 0 before the first level: with a positive
                // definition Value1 of 2 it shows 2 at level 0 and 6 at level 3.
                return StuffSkill.GetPropDesc(Stuff.Type, Mathf.Max(this.Value, Stuff.Value1));
            }
        }
        public Sprite Icon
        {
            get
            {
                if (Stuff.Type == EquipPropsEnum.GiveWeapon)
                {
                    var weapon = StuffHolder.StuffWeapons.FirstOrDefault(o => o.StuffId == Stuff.Value1);
                    if (weapon != null)
                    {
                        return Helper.GetWeaponIcon(weapon.Key);
                    }
                }
                
                // Also reached for GiveWeapon when no weapon matches, giving the generic icon for
                // that prop type.
                if (Stuff.Type != EquipPropsEnum.Custom)
                {
                    return Helper.GetSkillIcon(Stuff.Type);
                }
                else
                {
                    return Helper.GetSkillIcon(Stuff.SpecialType.ToString());
                }
            }
        }

        public SkillItem()
        {
        }

        public SkillItem(int id)
        {
            Id = id;
        }
        
        public SpecialSkillData GetSpecialSkillData()
        {
            return new SpecialSkillData
            {
                Type = this.Stuff.SpecialType,
                DamageType = this.Stuff.WeaponType,
                Value1 = this.Value,
                Value2 = this.Value1
            };
        }

        public override string ToString()
        {
            return string.Format("[SkillItem] Id: {0}, Level: {1}", Id, Level);
        }
    }

    [Serializable]
    public struct SpecialSkillData
    {
        public SpecialSkillEnum Type;
        public DamageTypeEnum DamageType;
        public float Value1;
        public float Value2;

        public override string ToString()
        {
            return Helper.ToStringFull(this);
        }
    }


    public class SpecialSkillDataDictionary : Dictionary<SpecialSkillEnum, SpecialSkillData>
    {
        /// <summary>
        /// True as soon as an entry exists for the key; the stored values are not looked at.
        /// </summary>
        public bool SkillIsActive(SpecialSkillEnum key)
        {
            return this.ContainsKey(key);
        }
    }
}
