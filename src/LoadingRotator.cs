/*
 * Turns this object about its z axis by -180 degrees per second.
 */
using UnityEngine;

public class LoadingRotator : MonoBehaviour
{
    float RotSpeed = 180.0f;

    void Update()
    {
        transform.Rotate(new Vector3(0, 0, -1 * Time.deltaTime * RotSpeed));
    }
}
