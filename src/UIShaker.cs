/*
 * Between Resume and Pause, rocks this object about its z axis by sin(time x speed) x angle
 * degrees; Pause also returns it to no rotation.
 */
using UnityEngine;

public class UIShaker : MonoBehaviour
{
    public float angle = 10f;
    public float speed = 20f;
    bool shaking;
    float time;

    public void Pause()
    {
        shaking = false;
        transform.localRotation = Quaternion.identity;
    }

    public void Resume()
    {
        shaking = true;
    }

    void Update()
    {
        if (shaking)
        {
            time += Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(time * speed) * angle);
        }
    }
}
