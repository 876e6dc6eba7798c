/*
 * Scales a UI element up by 15% while a pointer is held on it and restores it on release; both
 * scales are fixed in Awake, so later scale changes are undone by the next press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    Vector3 NormalScale;
    Vector3 PressedScale;

    void Awake()
    {

        NormalScale = this.transform.localScale;
        PressedScale = this.transform.localScale * 1.15f;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.transform.localScale = PressedScale;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.transform.localScale = NormalScale;
    }

    void Start()
    {

    }

}
