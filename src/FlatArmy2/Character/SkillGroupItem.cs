/*
 * Saved skill group keyed by damage type, which also serves as a reward and notification entry
 * whose icon comes from the weapon type. Its JSON load and save defer entirely to BaseSaveObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DalriVex.FlatArmy2.Stuff;
using DalriVex.Center.SimpleJSON;

namespace DalriVex.FlatArmy2.Character
{
    [Serializable]
    public class SkillGroupItem : BaseSaveObject, IRewardItem, INotification
    {
        [SaveValue]
        public DamageTypeEnum WeaponType;
        
        [SaveValue]
        protected bool isShowNotification;

        /// <summary>
        /// Wraps the saved flag so the INotification side can read and change it.
        /// </summary>
        public bool IsShowNotification { get { return this.isShowNotification; } set { this.isShowNotification = value; } }

        public float DisplayProgress
        {
            get
            {
                return 0;
            }
        }

        public string DisplayExp
        {
            get
            {
                return "lol";
            }
        }

        public bool IsMaxLevel { get { return false;} }

        public string DisplayName
        {
            get
            {
                return L._("skill_group_levelup");
            }
        }

        public UnityEngine.Sprite Icon
        {
            get
            {
                return Helper.GetMeshIcon(this.WeaponType);
            }
        }

        /// <summary>
        /// Builds a new one-entry list on every read: the skill point icon with the text "+1".
        /// </summary>
        public List<KeyValuePair<Sprite, string>> Rewards
        {
            get
            {
                var rews = new List<KeyValuePair<Sprite, string>>(1);
                rews.Add(new KeyValuePair<Sprite, string>(Helper.GetSkillPointIcon(), "+1"));
                return rews;
            }
        }

        /// <summary>
        /// No rarity is kept for skill groups; the enum's default value is returned.
        /// </summary>
        public Rarity Rarity
        {
            get
            {
                return default(Rarity);
            }
        }

        public SkillGroupItem() : base() { }
        /// <summary>
        /// Sets the damage type after the parameterless constructor has run the base
        /// initialisation.
        /// </summary>
        public SkillGroupItem(DamageTypeEnum type) : this()
        {
            this.WeaponType = type;
        }

        public override void LoadFromJson(JSONNode json)
        {
            base.LoadFromJson(json);
        }

        public override DalriVex.Center.SimpleJSON.JSONObject GetJsonData()
        {
            return base.GetJsonData();
        }

        public void Configure(Func<int> playerLevel)
        {
        }

        public void AddExp(int exp)
        {
        }

        public override string ToString()
        {
            return string.Format("[SkillGroupItem] {0}", WeaponType);
        }
    }
}
