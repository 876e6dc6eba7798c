using UnityEngine;

/// <summary>
/// Keeps the scenery objects it is given on near the car and off beyond Distance.
/// </summary>
public class Optimizer : MonoBehaviour
{
    public static Optimizer instance;
    public GameObject[] Objects;
    public float Distance = 200.0f;
    Transform car;

    void Awake()
    {
        instance = this;
    }

    public void SetOptimizer(Transform _car)
    {
        car = _car;
    }

    void Update()
    {
        if (!car)
            return;

        foreach (GameObject g in Objects)
        {
            g.SetActive(Vector3.Distance(car.position, g.transform.position) <= Distance);
        }
    }
}
