using System.Collections.Generic;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Names of the three aiming clips blended by the shooting angle.
    /// </summary>
    public class TargetingAnimations
    {
        public string Up { get; set; }

        public string Front { get; set; }

        public string Down { get; set; }

        public List<string> GetValues()
        {
            return new List<string> { Up, Front, Down };
        }
    }
}
