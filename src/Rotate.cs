using UnityEngine;

public class Rotate : MonoBehaviour {
    public Vector3 speed = Vector3.zero;

    // Update is called once per frame
    void Update () {
        // Scaling by deltaTime makes speed degrees per second, independent of frame rate.
        transform.Rotate (speed * Time.deltaTime);
    }
}
