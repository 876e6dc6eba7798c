/*
 * Rocks an object about its local z axis between +Angle and -Angle degrees, easing each frame
 * toward the current target at a rate set by Speed.
 */
using UnityEngine;

public class ButtonTweenAnim : MonoBehaviour
{
    private Transform _transform;
    private Quaternion _targetRot;
    public float Angle = 30.0f;
    public float Speed = 10.0f;
    private int _direction = 1;
    // Use this for initialization
    void Start()
    {
        _transform = transform;
    }
    // Update is called once per frame
    void Update()
    {
        _targetRot = Quaternion.Euler(new Vector3(0, 0, Angle * _direction));
        _transform.localRotation = Quaternion.Lerp(transform.localRotation, _targetRot, Time.deltaTime * Speed);

        float Remaining_Angle = Quaternion.Angle(_targetRot, _transform.localRotation);
        // Direction flips once within 8 degrees of the target, so the swing turns back near 22
        // degrees with the default Angle of 30.
        if (_direction == 1 && Remaining_Angle < 8.0f)
        {
            _direction = -1;
        }
        else if (_direction == -1 && Remaining_Angle < 8.0f)
        {
            _direction = 1;
        }
    }
}
