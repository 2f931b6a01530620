/*
 * A map bonus with a lifetime: FixedUpdate counts TimeLife down and destroys the bonus once it
 * reaches zero, and HideBonus destroys it at once.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class SpecialMapPickupBonus : MapPickupBonus
    {

        private GamePlayer player;
        public GamePlayer Player
        {
            get { return player; }
            set { player = value; }
        }

        public float TimeLife;
        public float HealPercent;

        void FixedUpdate()
        {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
            TimeLife -= Time.deltaTime;
            if (TimeLife <= 0f)
            {
                _Destroy();
            }
        }


        public void HideBonus()
        {
            _Destroy();
        }

		protected override void CollectBonus()
		{
		}
    }
}
