using UnityEngine;

/// <summary>
/// Orbits the camera around COM about the world up axis at RotateSpeed degrees per second.
/// </summary>
public class MenuCameraScript : MonoBehaviour
{
    public Transform COM;
    public float RotateSpeed = 10.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(COM.position, Vector3.up, RotateSpeed * Time.deltaTime);
    }
}
