using UnityEngine;

/// <summary>
/// Minimap camera: follows the car from above, keeping its own height.
/// </summary>
public class MiniMapCamera : MonoBehaviour
{
    public static MiniMapCamera instanca;
    public Transform _car;

    void Awake()
    {
        instanca = this;
    }

    void LateUpdate()
    {
        if (!_car)
            return;

        transform.position = new Vector3(_car.position.x, transform.position.y, _car.position.z);
    }
}
