/*
 * Holds a car's signal and light objects, the camera mount points CarCamera parents to, and its
 * horn source. The car's Rigidbody starts kinematic and, half a second after Awake,
 * ActiveRigidbody makes it dynamic unless the game is multiplayer and this PhotonView belongs to
 * another player. Start turns the front lights on and the back lights and all four signals off.
 */
using UnityEngine;

public class Car_Features : MonoBehaviour
{
    public GameObject Front_RightSignal, Front_LeftSignal, Back_LeftSignal, Back_RightSignal, FrontLights, BackLights;

    public Transform FPS_CamPos, Wheel_CamPos;
    public AudioSource HornSource;

    public MeshRenderer _PointMesh;

    public GameObject CarBody;

    private RCC_CarControllerV3 _controller;
    public RCC_CarControllerV3 CarController
    {
        get
        {
            // Looks the controller up on the first access and reuses it afterwards.
            if (_controller == null)
            {
                _controller = GetComponent<RCC_CarControllerV3>();
            }
            return _controller;
        }
    }

    void Awake()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        // Invoke finds the method by this string, so renaming ActiveRigidbody means updating it
        // here too.
        Invoke("ActiveRigidbody", .5f);
    }

    public void ActiveRigidbody()
    {
        if (GameManager.isMultiplayer)
        {
            if (GetComponent<PhotonView>().isMine)
            {
                GetComponent<Rigidbody>().isKinematic = false;
            }
            else
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }
        }
        else
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    void Start()
    {
        FrontLights.SetActive(true);
        BackLights.SetActive(false);
        Front_RightSignal.SetActive(false);
        Front_LeftSignal.SetActive(false);
        Back_LeftSignal.SetActive(false);
        Back_RightSignal.SetActive(false);
    }

    void Update()
    {

    }

}
