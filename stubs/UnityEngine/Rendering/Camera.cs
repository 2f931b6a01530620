// Stand-in for Unity's UnityEngine.Camera: view settings as plain values and Unity's screen/world maths;
// nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();
        private float? fixedAspect;

        public Camera()
        {
            cameras.Add(this);
        }

        // The first enabled camera tagged MainCamera. The missing scene would hold one, so when there is
        // none a bare one is made, as that scene's camera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => !c);
                Camera found = cameras.Find(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"));
                if (found == null)
                {
                    GameObject go = new GameObject("Main Camera");
                    go.tag = "MainCamera";
                    found = go.AddComponent<Camera>();
                }
                return found;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public float aspect
        {
            get { return fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { fixedAspect = value; }
        }

        // Half the view height at the given depth in front of the camera.
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2f) * depth;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            return new Vector3(
                (local.x / (half * aspect) + 1f) / 2f * pixelWidth,
                (local.y / half + 1f) / 2f * pixelHeight,
                local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            Vector3 local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * half * aspect,
                (position.y / pixelHeight * 2f - 1f) * half,
                position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
