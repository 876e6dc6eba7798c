using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area over the driving view. While it is pressed, CarCamera orbits with the drag of the
/// finger that pressed it.
/// </summary>
public class UISmoothRotator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static bool CamRot = false;
    public static int FingerID = 0;

    public void OnPointerDown(PointerEventData eventData)
    {
        CamRot = true;
        FingerID = eventData.pointerId;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        CamRot = false;
    }
}
