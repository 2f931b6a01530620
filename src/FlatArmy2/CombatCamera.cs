/*
 * Drives the main orthographic camera each frame. It sizes the view from the screen aspect,
 * follows the local player's avatar with a lag, leads it toward aiming or moving input, zooms out
 * while sniping, clamps to the level's camera limit and adds a decaying shake. Shake requests
 * compete by strength. The winner sets a budget of outward moves that alternate with returns to
 * centre, each weaker than the last.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class CombatCamera : MonoBehaviour
    {
        public static CombatCamera Instance { get; private set; }

        private Vector3 bodyPosition;
        private Vector2 shakeVector;
        private Vector3 offsetMoveOrShoot;

        private int totalShakesToDo;
        private int shakesToDo;
        private float currentShakePower;
        private float shakeVelocity;
        private float shakeVelocityOnReturn;
        private Vector2 targetVector = new Vector2();
        private Vector2 shakeDirection = Vector2.zero;

        Vector3 currentPosition = new Vector3(0, 0, -100);

        /// <summary>
        /// Called with force when a shake starts, and otherwise whenever shakeVector has reached
        /// its target. From centre it picks the next outward point; from an outward point it aims
        /// back at zero.
        /// </summary>
        void SetNewShakeTarget(bool forceOuterCircle = false)
        {
            if (forceOuterCircle || targetVector == Vector2.zero)
            {
                if (shakesToDo > 0)
                {
                    if (shakeDirection == Vector2.zero)
                    {
                        // With no requested direction, each outward move gets a new random
                        // direction.
                        targetVector = Random.insideUnitCircle.normalized;
                    }
                    else
                    {
                        targetVector = shakeDirection.normalized;
                    }
                    
                    targetVector *= currentShakePower;
                    shakesToDo--;
                    // Power scales by remaining over total moves and compounds. An explosion of
                    // 0.3 with 6 moves goes out 0.3, then 0.25, then about 0.167, and reaches 0
                    // after the last move.
                    currentShakePower = ((currentShakePower * shakesToDo) / totalShakesToDo);
                }
            }
            else
            {
                targetVector = Vector2.zero;
            }
        }

        void Awake()
        {
            // The last instance to wake becomes the shared Instance.
            Instance = this;
        }

        public void Shake(Vector2 dir, float power)
        {
            ShakeInfo info = new ShakeInfo(ShakeTypes.Recoil);
            info.Power = power;
            // Uses the Recoil preset with the caller's power in place of the preset power, at
            // distance 0.
            Shake(info, 0, dir);
        }

        public void Shake(ShakeTypes type, float distance = 0, Vector2 direction = new Vector2())
        {
            Shake(new ShakeInfo(type), distance, direction);
        }

        protected void Shake(ShakeInfo shake, float distance, Vector2 direction = new Vector2())
        {
            // Each unit of distance takes 0.1 off the power, up to 1 in total: an explosion of 0.3
            // at distance 2 becomes 0.1.
            float shakePower = shake.Power - Mathf.Clamp01(distance / 10);
            // A weaker request is ignored while a stronger shake is still running. A stronger one
            // restarts the sequence and snaps the shake offset to zero; a zero-power preset never
            // gets past here.
            if (shakePower > currentShakePower)
            {
                currentShakePower = shakePower;
                totalShakesToDo = shakesToDo = shake.NumberOfShakes;
                shakeVelocity = shake.Velocity;
                shakeVelocityOnReturn = shake.VelocityOnReturn;
                shakeVector = Vector2.zero;
                shakeDirection = direction;
                SetNewShakeTarget(true);
            }
        }

        float snipingTime = 0;

        void LateUpdate()
        {
            float aspect = 1.6f;
            float screen_aspect = (float)Screen.width / Screen.height;
            // Keeps the view width as at a 1.6 aspect: at 1920x1080 the size is 4 * 1.6 / 1.78,
            // about 3.6.
            Camera.main.orthographicSize = 4.0f * aspect / screen_aspect;

            if (Main.Instance.PhotonClient != null && Main.Instance.PhotonClient.CurrentRoom != null && Main.Instance.PhotonClient.LocalPlayer != null && Main.Instance.PhotonClient.LocalPlayer.AttachedAvatar != null)
            {
                LocalPlayer player = Main.Instance.PhotonClient.LocalPlayer;

                if (player.Alive)
                {
                    if (Soul.Instance == null)
                    {
                        // Without a Soul the method returns before positioning or shaking, so the
                        // camera keeps its last position for this frame.
                        return;
                    }

                    float snipingTimeMax = 1.2f;
                    float snipingTimeThreshold = 0f;
                    float shootingMax = 2f;
                    if (Soul.Instance.IsSniping)
                    {
                        // Aiming time grows at 1 per second while sniping and falls five times as
                        // fast otherwise, clamped to 0..1.2.
                        snipingTime = Mathf.Clamp(snipingTime + Time.deltaTime, 0f, snipingTimeMax + snipingTimeThreshold);
                    }
                    else
                    {
                        snipingTime = Mathf.Clamp(snipingTime - Time.deltaTime * 5f, 0f, snipingTimeMax + snipingTimeThreshold);
                    }

                    // Zoom factor from 0 to 1: 0.6 s of sniping gives 0.5, which widens the view
                    // by 10% and sets the lead to 2 + 0.5 * 3.3 = 3.65 units along the shooting
                    // vector.
                    var offsetLength = Mathf.Clamp(snipingTime - snipingTimeThreshold, 0, snipingTimeMax) / snipingTimeMax;

                    Camera.main.orthographicSize *= 1 + offsetLength * 0.2f;

                    Vector3 offset;

                    // While reloading, the lead drops to zero unless the sniping zoom is still
                    // active.
                    if (Main.Instance.PhotonClient.LocalPlayer.Alive && (!Soul.Instance.IsReloading || offsetLength > 0))
                    {

                        Vector2 direction;
                        if (offsetLength > 0)
                        {
                            direction = Soul.Instance.ShootingVector;
                            offset = direction.normalized * (2f + offsetLength * 3.3f);
                        }
                        else
                        {
                            offset = (Vector3)(Soul.Instance.InputShootingVector * shootingMax);
                        }
                    }
                    else
                    {
                        offset = Vector2.zero;
                    }

                    Vector2 shoot_vector = Soul.Instance.InputShootingVector;
                    // The lead eases toward the aim offset while there is aim input, and toward
                    // the movement direction times 2 while only moving. With no input it returns
                    // to zero, slightly faster.
                    if (shoot_vector.magnitude != 0)
                    {
                        offsetMoveOrShoot = Vector2.Lerp(offsetMoveOrShoot, offset, Time.deltaTime * 4f);
                    }
                    else
                    {
                        if (Soul.Instance.InputMovingVector.magnitude != 0)
                        {
                            Vector3 target_offset = Soul.Instance.InputMovingVector * shootingMax;
                            offsetMoveOrShoot = Vector2.Lerp(offsetMoveOrShoot, target_offset, Time.deltaTime * 4f);
                        }
                        else
                        {
                            offsetMoveOrShoot = Vector2.Lerp(offsetMoveOrShoot, Vector2.zero, Time.deltaTime * 5f);
                        }
                    }
                    Vector3 pos = Soul.Instance.transform.position;
                    // The camera sits at z -100, matching the starting currentPosition.
                    pos.z = -100;
                    bodyPosition = Vector3.Lerp(bodyPosition, pos, Time.deltaTime * 3f);
                    currentPosition = bodyPosition + offsetMoveOrShoot;

                    // A zero-size limit turns clamping off. The rectangle's x and y are used as
                    // its centre, and the camera centre stays half a view inside each edge, using
                    // the size after the sniping zoom.
                    if(Level.Instance != null && Level.Instance.CameraLimit.size != Vector2.zero)
                    {
                        var limit = Level.Instance.CameraLimit;

                        var halfHeight = Camera.main.orthographicSize;
                        var halfWidth = Camera.main.orthographicSize * Camera.main.aspect;
                        currentPosition.x = Mathf.Clamp(
                                            currentPosition.x,
                                            limit.x - limit.width / 2 + halfWidth,
                                            limit.x + limit.width / 2 - halfWidth);
                        currentPosition.y = Mathf.Clamp(
                                            currentPosition.y,
                                            limit.y - limit.height / 2 + halfHeight,
                                            limit.y + limit.height / 2 - halfHeight);
                    }
                }
            }

            // The shake keeps moving after its power reaches 0, until the offset is back at zero.
            if (currentShakePower > 0 || shakeVector != Vector2.zero)
            {

                if (shakeVector == targetVector)
                {
                    SetNewShakeTarget();
                }
                else
                {
                    // Moves toward centre use the return speed; outward moves use the normal
                    // speed.
                    float speed = targetVector == Vector2.zero ? shakeVelocityOnReturn : shakeVelocity;
                    shakeVector = Vector3.MoveTowards(shakeVector, targetVector, speed * Time.deltaTime);
                }
            }
            // The shake offset is added only to the final position and is never stored in
            // currentPosition.
            Camera.main.transform.position = currentPosition + (Vector3)shakeVector;

        }
    }
}
