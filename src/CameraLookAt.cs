using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    public Transform target;     //观察的对象
    private float angle;

    public float speed = 100f;

    void Start()
    {
    }

    void FixedUpdate()
    {
        // Each step turns Sin(angle) degrees, between -1 and 1, so it swings.
        angle += speed;
        transform.RotateAround(Vector3.zero, new Vector3(0.0f, 1.0f, 0.0f), Mathf.Sin(angle));
    }
}
