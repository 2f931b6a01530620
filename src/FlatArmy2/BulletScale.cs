/*
 * Grows an object from near-zero scale to the scale it had at Awake over duration seconds,
 * widening any attached TrailRenderer in step. Each call to Reload restarts the growth.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class BulletScale : MonoBehaviour
    {
        Vector3 originScale = Vector3.one;
        readonly Vector3 smallScale = Vector3.one * 0.0001f;
        float time;
        public float duration = 1f;
        TrailRenderer trail;
        Vector2 trailWidth = Vector2.zero;

        void Awake()
        {
            originScale = transform.localScale;
            trail = GetComponent<TrailRenderer>();
            if (trail != null)
            {
                trailWidth = new Vector2(trail.startWidth, trail.endWidth);
            }
        }

        public void Reload()
        {
            transform.localScale = smallScale;
            time = 0;
        }

        void Update()
        {
            // time is -1 once growth has finished, which stops updates until Reload sets it back
            // to 0. Since time starts at 0, growth also runs once right after spawn.
            if (time > -1)
            {
                time += Time.deltaTime;
                // With duration 1, after 0.25 s the coefficient is 0.25 and the scale is a quarter
                // of the way from smallScale to originScale.
                var coefficient = Mathf.Clamp01(time / duration);
                transform.localScale = Vector3.Lerp(smallScale, originScale, coefficient);
                if (trail != null)
                {
                    trail.startWidth = Mathf.Lerp(smallScale.x, trailWidth.x, coefficient);
                    trail.endWidth = Mathf.Lerp(smallScale.x, trailWidth.y, coefficient);
                }

                if (time > duration)
                    time = -1;
            }
        }
    }
}
