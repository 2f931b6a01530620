/*
 * Turns a ShakeTypes value into the shake parameters CombatCamera reads: power, number of outward
 * moves, outward speed and return speed.
 */
namespace DalriVex.FlatArmy2
{
    public class ShakeInfo
    {
        public float Power { get; set; }
        public int NumberOfShakes { get; private set; }
        public float Velocity { get; private set; }
        public float VelocityOnReturn { get; private set; }

        public ShakeInfo(ShakeTypes type)
        {
            switch (type)
            {
                case ShakeTypes.Recoil:
                    // Recoil moves out at 20 units per second but drifts back at only 2.
                    Init(0.025f, 2, 20, 2);
                    break;
                case ShakeTypes.Explosion:
                    Init(0.3f, 6, 80);
                    break;
                case ShakeTypes.SniperRecoil:
                    Init(0.1f, 2, 20, 3f);
                    break;
                default:
                    // Unknown types get zero power, which never beats a running shake, so they
                    // shake nothing.
                    Init(0, 0, 0);
                    break;
            }
        }

        void Init(float newShakePower, int newNumberOfShakes, float newVelocity)
        {
            // The three-argument form returns at the same speed it moves out.
            Init(newShakePower, newNumberOfShakes, newVelocity, newVelocity);
        }

        void Init(float newShakePower, int newNumberOfShakes, float newVelocity, float newVelocityOnReturn)
        {
            Power = newShakePower;
            NumberOfShakes = newNumberOfShakes;
            Velocity = newVelocity;
            VelocityOnReturn = newVelocityOnReturn;
        }
    }
}
