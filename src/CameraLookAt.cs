/*
 * Orbits this object around the world origin's up axis, turning Sin(angle) degrees each physics
 * step.
 */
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
        angle += speed;
        transform.RotateAround(Vector3.zero, Vector3.up, Mathf.Sin(angle));
    }
}
