using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// One shot as it travels in Move and Shoot events: muzzle position, direction, slot and
    /// damage modifier; Subject is the bot that fired, null for a player.
    /// </summary>
    public class ShootInfo
    {
        public Vector2 Position { get; set; }

        public Vector2 Direction { get; set; }

        public WeaponSlotEnum WeaponSlot { get; set; }

        public float DamageMod { get; set; }

        public float Angle { get; set; }

        public DamageTypeEnum DamageType { get; set; }

        public NpcPlayer Subject { get; set; }
    }
}
