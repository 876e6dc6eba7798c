// Stand-in for Realistic Car Controller: its settings, the UI press controller and the car's
// steering and direction, which the host's driving input sets.
using UnityEngine;
using UnityEngine.EventSystems;

public class RCC_Settings
{
    public static RCC_Settings instance => Engine.State<RCC_Settings>();
    public bool useAccelerometerForSteering, useSteeringWheelForSteering;
}

public class RCC_UIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool pressing;
    public void OnPointerDown(PointerEventData eventData) => pressing = true;
    public void OnPointerUp(PointerEventData eventData) => pressing = false;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float steerInput;
    public float steerAngle = 40;
    /// <summary>1 forward, -1 reverse.</summary>
    public int direction = 1;
}
