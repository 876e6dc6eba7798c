/*
 * Positions a camera rig around a player car in three modes cycled by ChangeCamera: Orbit, where
 * the rig follows behind the car or, while UISmoothRotator.CamRot is set, orbits it by touch, and
 * FPS and Wheel, where the rig is parented to mount points taken from the car's Car_Features.
 * Start calls SetCar when playerCar is assigned, which caches the car's Rigidbody and controller
 * and the Camera on the rig's first child. Update and LateUpdate do nothing until playerRigid
 * exists. Update turns the steering wheel transform from the controller's steer input, and
 * LateUpdate moves the rig after the car has moved that frame.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{
	public static CarCamera instance;

	//orbit
	[Space]
	[Header("Orbit Camera")]
	public float distance = 6.0f;
	public float height = 2.0f;
	public float heightOffset = 0.75f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	/// <summary>
	/// dis_default is the follow distance captured in SetCar and restored when touch orbiting ends.
	/// </summary>
	float dis_default, defaultHeight, tiltAngle;
	public float SmoothAcc;

	void Awake()
	{
		instance = this;
	}

	//transform
	public Transform playerCar;

	void Start()
	{
		if (!playerCar)
			return;

		SetCar();
        SteerWheel.SetActive(false);
    }

	/// <summary>
	/// Seeds the orbit yaw (x) and pitch (y) from the rig's current rotation so touch orbiting
	/// starts where the camera already points, and fixes the current distance as the orbit radius.
	/// </summary>
	public void FixRot()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		distanceMax = distance;
	}

	private Rigidbody playerRigid;

	// set player car
	[HideInInspector]
	public RCC_CarControllerV3 carScript;
	private Camera _childCam;
	public GameObject CarInUI, CarBody;

	public GameObject SteerWheel;

	public enum CameraType
	{
		Orbit,
		FPS,
		Wheel
	}

	public CameraType CurCamera;

	public void SetCar()
    {
		playerRigid = playerCar.GetComponent<Rigidbody>();
		_childCam = transform.GetChild(0).GetComponent<Camera>();
		carScript = playerCar.GetComponent<RCC_CarControllerV3>();
		// With true, ChangeCamera only sets the near clip plane to 2 and keeps the current mode;
		// _childCam must already be fetched above.
		ChangeCamera(true);

		carScript = playerCar.GetComponent<RCC_CarControllerV3>();
		FixRot();

		dis_default = distance;
		isCarDetermited = true;
	}
	[HideInInspector]
	public float distanceMax = 5f;

	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	private float x = 0.0f;
	private float y = 0.0f;
	private float zoom = 0.0f;
	public float maximumFOV = 70f;
	public float minimumFOV = 50f;

	public float maximumTilt = 15.0f;

	public LayerMask layerMask;

	private bool isOrbit = true;
	private bool lock0;

	bool isCarDetermited;

	void Update()
    {
		if (!playerCar || !playerRigid)
			return;

		// Re-fetches the Rigidbody if playerCar was switched to another object.
		if (playerRigid != playerCar.GetComponent<Rigidbody>())
		{
			playerRigid = playerCar.GetComponent<Rigidbody>();
		}

		if (!carScript) 
		{
			carScript = playerCar.GetComponent<RCC_CarControllerV3>();
		}

		if (!_childCam) 
		{
			_childCam = transform.GetChild(0).GetComponent<Camera>();
		}

		if (!isCarDetermited)
			SetCar();

        // Example: steerInput 0.5 and steerAngle 40 give SteerAngle 20, so the wheel turns 60
        // degrees about its local up axis from its rest rotation.
        SteerAngle = carScript.steerInput * carScript.steerAngle;
        // The rest rotation is captured on first use.
        if (orgSteeringWheelRot == null) { orgSteeringWheelRot = _steerTransform.localRotation; }
        _steerTransform.localRotation = orgSteeringWheelRot.Value * Quaternion.AngleAxis(SteerAngle * 3f, Vector3.up);
        if (isOrbit)
		{
			if (!UISmoothRotator.CamRot)
			{
				// Eases tiltAngle toward the car's sideways speed, negated and clamped to ±35.
				tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(-playerCar.InverseTransformDirection(playerRigid.velocity).x, -35f, 35f), Time.deltaTime * 2f);
				
				if (!_childCam)
				{
					_childCam = GetComponent<Camera>();
				}
			}
		}
	}
	
	[Space]
	[Header("Steer Wheel")]
	public float SteerAngle;
    public Transform _steerTransform;
    /// <summary>
    /// Nullable so the first Update can tell that no rest rotation has been captured yet.
    /// </summary>
    Quaternion? orgSteeringWheelRot;

    public void LateUpdate()
	{
		if (!playerCar || !playerRigid)
			return;

		if (!isCarDetermited)
			SetCar();

		if (isOrbit)
		{
			if (!playerCar || !playerRigid)
				return;

			if (UISmoothRotator.CamRot)
			{
				// lock0 is true after follow mode has run, so the first touch-orbit frame re-seeds
				// the angles with FixRot once.
				if (lock0)
				{
					FixRot();
					lock0 = false;
				}
				// Finger movement is scaled by speed times 0.002: a 10 pixel horizontal drag with
				// xSpeed 250 adds 5 degrees of yaw.
				x += Input.GetTouch(UISmoothRotator.FingerID).deltaPosition.x * xSpeed * 0.002f;
				y -= Input.GetTouch(UISmoothRotator.FingerID).deltaPosition.y * ySpeed * 0.002f;
				y = ClampAngle(y, yMinLimit, yMaxLimit);
				Quaternion toRotation = Quaternion.Euler(y, x, 0);
				
				zoom = distanceMax;

				distance = zoom;

				// The rig sits 0.5 units beyond the orbit radius behind the car's position along
				// the orbit rotation.
				Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance - .5f);
				Vector3 position = toRotation * negDistance + playerCar.position;

				transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * 15f);
				transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * 15f);
			}
			else
			{
				// On the first follow frame after touch orbiting, the follow distance is reset to
				// the one from SetCar.
				if (!lock0)
				{
					distance = dis_default;
					lock0 = true;
				}

				float wantedRotationAngle = playerCar.eulerAngles.y;
				float wantedHeight = playerCar.position.y + height;

				float currentRotationAngle = transform.eulerAngles.y;
				float currentHeight = transform.position.y;

				// Yaw and height ease toward the car's at rotationDamping and heightDamping per
				// second; the rig is then placed distance units behind along the eased yaw and
				// aimed at a point heightOffset above the car.
				currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
				currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

				Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

				transform.position = playerCar.position;
				transform.position -= currentRotation * Vector3.forward * distance;
				transform.position = new Vector3(transform.position.x, currentHeight + defaultHeight, transform.position.z);

				transform.LookAt(new Vector3(playerCar.position.x, playerCar.position.y + heightOffset, playerCar.position.z));
			}
		}
	}

	/// <summary>
	/// Cycles Orbit to FPS to Wheel and back to Orbit, each step setting its own near clip plane
	/// and visibility of CarInUI, SteerWheel and CarBody; the FPS and Wheel steps need a
	/// Car_Features on playerCar.
	/// </summary>
	public void ChangeCamera(bool isFirstForCamClipPlane = false)
    {
		if (isFirstForCamClipPlane)
        {
			_childCam.nearClipPlane = 2f;
			return;
        }

		if (CurCamera == CameraType.Orbit)
		{
			isOrbit = false;

			transform.SetParent(playerCar.GetComponent<Car_Features>().FPS_CamPos);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

			CurCamera = CameraType.FPS;
            _childCam.nearClipPlane = 0.1f;

			CarInUI.SetActive(false);
			SteerWheel.SetActive(true);
            CarBody.SetActive(false);
        }
		else if (CurCamera == CameraType.FPS)
		{
			isOrbit = false;

			transform.SetParent(playerCar.GetComponent<Car_Features>().Wheel_CamPos);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

			CurCamera = CameraType.Wheel;
            _childCam.nearClipPlane = 1.3f;

			CarInUI.SetActive(true);
            SteerWheel.SetActive(false);
			CarBody.SetActive(true);
        }
        else if (CurCamera == CameraType.Wheel)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			// Once unparented the rig has no owner transform, and the follow branch of LateUpdate
			// moves it behind the car from the next frame.
			transform.parent = null;

			isOrbit = true;

			CurCamera = CameraType.Orbit;
            _childCam.nearClipPlane = 2.5f;

            CarInUI.SetActive(true);
			SteerWheel.SetActive(false);
            CarBody.SetActive(true);
        }

	}

	/// <summary>
	/// Wraps one turn beyond ±360 before clamping: -370 becomes -10, which lies inside the default
	/// -20 to 80 range.
	/// </summary>
	float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;

		if (angle > 360)
			angle -= 360;

		return Mathf.Clamp(angle, min, max);
	}
}
