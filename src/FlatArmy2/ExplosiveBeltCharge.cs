namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The explosive belt goes off where it is set, with the damage of the grenade slot's weapon.
    /// </summary>
    public class ExplosiveBeltCharge : Charge
    {
        protected override bool IsExplosive
        {
            get { return true; }
        }

        public override void Set(ShootInfo info, BasePlayer shooter, PlayerWeaponInstance instance)
        {
            base.Set(info, shooter, instance);
            Stop(transform.position);
        }
    }
}
