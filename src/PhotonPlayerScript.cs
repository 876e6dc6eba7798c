using UnityEngine;

/// <summary>
/// On the Player prefab. Online, the own car made in the menu lives on into Game and is handed to
/// each Game scene as GameManager.Start hands the offline car. GameManager destroys this script on
/// the offline copy.
/// </summary>
public class PhotonPlayerScript : MonoBehaviour
{
    void Awake()
    {
        if (GameManager.isMultiplayer)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    [PunRPC]
    public void ChangeName(string _name)
    {
        gameObject.name = _name;
    }

    /// <summary>
    /// A Game scene, a restart too, starts without a car; the own car is handed to it once it is up.
    /// </summary>
    void Update()
    {
        GameManager gm = GameManager.instance;
        if (!GetComponent<PhotonView>().isMine || !gm || gm.Car != null)
            return;

        gm.Car = GetComponent<Car_Features>();
        gm.horn_source = gm.Car.HornSource;
        CarCamera.instance.playerCar = transform;
        CarCamera.instance.CarBody = gm.Car.CarBody;
        CarCamera.instance.SetCar();
        MiniMapCamera.instanca._car = transform;
        Optimizer.instance.SetOptimizer(transform);
    }
}
