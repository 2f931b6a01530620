/*
 * Player account record persisted through BaseSaveObject. Fields marked SaveValue are written and
 * read by reflection in the base class. Rating and Place are never stored, so every construction
 * path starts with a fresh RatingInfo.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy
{
    [Serializable]
    public class AccountInfo : BaseSaveObject
    {
        /// <summary>
        /// Place on rating (not saving)
        /// </summary>
        public int Place;

        /// <summary>
        /// Has no SaveValue attribute, so the reflection pass skips it; GetObjectData and the
        /// deserialization constructor store it by hand as a plain int under "level".
        /// </summary>
        protected ProtectedInt level;

        public AccountInfo()
        {
            this.Rating = new RatingInfo();
        }

        public AccountInfo(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Rating = new RatingInfo();
            // If the "level" entry is missing or unreadable, it falls back to 0, which the
            // implicit int conversion wraps in a new ProtectedInt.
            this.level = GetValue<int>("level", info, 0);
        }

        [SaveValue]
        public int Id;

        [SaveValue]
        public string Nickname;

        [SaveValue]
        public string FacebookId;

        [SaveValue]
        public string FacebookName;

        public RatingInfo Rating { get; set; }

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("level", level.Value);
        }
    }
}
