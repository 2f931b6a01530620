/*
 * Maps progress t in 0..1 onto eased values in 0..1.
 */
namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Easing curves over t in 0..1.
    /// </summary>
    public static class Easings
    {
        public static float CubicEaseIn(float t)
        {
            return t * t * t;
        }

        public static float QuarticEaseOut(float t)
        {
            var f = 1f - t;
            // At t = 0.5, f is 0.5, so the result is 1 - 0.0625 = 0.9375.
            return 1f - f * f * f * f;
        }
    }
}
