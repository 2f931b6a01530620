/*
 * Average weapon stats for one level, loaded through columns named by DataName. Each weapon column
 * is a write-only property that appends a HystoryRecord of damage type, field and value to Record,
 * so a row where every column is set once holds twelve records, three per weapon group, in the
 * order the setters ran.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character.Comparator;

namespace DalriVex.FlatArmy2.Stuff
{
    public class AvgWeaponStatInfo : BaseStuffItem
    {
        public AvgWeaponStatInfo()
        {
            Record = new List<HystoryRecord>();
        }

        /// <summary>
        /// Created empty in the constructor and only ever appended to; setting the same column
        /// twice leaves two records for it.
        /// </summary>
        public List<HystoryRecord> Record { get; private set; }

        /// <summary>
        /// Plain value, not turned into a record.
        /// </summary>
        [BaseStuffItem.DataName("level")]
        public int Level { get; set; }

        [BaseStuffItem.DataName("rifle_dps")]
        public float RifleDps { set { Add(DamageTypeEnum.Rifle, FieldEnum.Dps, value); } }

        [BaseStuffItem.DataName("rifle_dr")]
        public float RifleDr { set { Add(DamageTypeEnum.Rifle, FieldEnum.DamageRatio, value); } }

        [BaseStuffItem.DataName("rifle_accuracy")]
        public float RifleAccuracy { set { Add(DamageTypeEnum.Rifle, FieldEnum.Accuracy, value); } }



        [BaseStuffItem.DataName("sniper_dps")]
        public float SniperDps { set { Add(DamageTypeEnum.Sniper, FieldEnum.Dps, value); } }

        [BaseStuffItem.DataName("sniper_dr")]
        public float SniperDr { set { Add(DamageTypeEnum.Sniper, FieldEnum.DamageRatio, value); } }

        [BaseStuffItem.DataName("sniper_accuracy")]
        public float SniperAccuracy { set { Add(DamageTypeEnum.Sniper, FieldEnum.Accuracy, value); } }



        [BaseStuffItem.DataName("shotgun_dps")]
        public float ShotgunDps { set { Add(DamageTypeEnum.Shotgun, FieldEnum.Dps, value); } }

        [BaseStuffItem.DataName("shotgun_dr")]
        public float ShotgunDr { set { Add(DamageTypeEnum.Shotgun, FieldEnum.DamageRatio, value); } }

        [BaseStuffItem.DataName("shotgun_accuracy")]
        public float ShotgunAccuracy { set { Add(DamageTypeEnum.Shotgun, FieldEnum.Accuracy, value); } }



        [BaseStuffItem.DataName("launcher_dps")]
        public float LauncherDps { set { Add(DamageTypeEnum.Launcher, FieldEnum.Dps, value); } }

        [BaseStuffItem.DataName("launcher_dr")]
        public float LauncherDr { set { Add(DamageTypeEnum.Launcher, FieldEnum.DamageRatio, value); } }

        [BaseStuffItem.DataName("launcher_accuracy")]
        public float LauncherAccuracy { set { Add(DamageTypeEnum.Launcher, FieldEnum.Accuracy, value); } }



        /// <summary>
        /// No check for an existing group and field pair, so a reader of Record sees every
        /// assignment.
        /// </summary>
        void Add(DamageTypeEnum group, FieldEnum field, float value)
        {
            Record.Add(new HystoryRecord
            {
                Group = group,
                Type = field,
                Value = value
            });
        }
    }
}
