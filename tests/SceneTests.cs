/*
 * Scene tests for the camera rig, the in-car views and steering wheel, the minimap, distance-based
 * scenery switching, the online car's hand-over and room exit, menu animation and per-camera fog.
 * The rig is reached through CarCamera.instance, and the move command places the car by x, y and z
 * followed by a turn angle. Private camera code is reached by reflection, and a small component
 * records the fog setting each camera sees just before it renders.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneTests : Play
{
    static Transform Rig => CarCamera.instance.transform;

    [Fact]
    public void OrbitCameraFollowsBehindAndDragOrbitsWithPitchClamped()
    {
        Game();
        // Facing +z at the origin, the rig settles 6 behind and 2 above; once the car is turned 90
        // degrees, the same offset points along -x.
        Do("move 0 0 0 0", "wait 4");
        Near(new Vector3(0, 2, -6), Rig.position);
        Do("move 0 0 0 90", "wait 4");
        Near(new Vector3(-6, 2, 0), Rig.position);
        // A 600-pixel downward drag stops the pitch at its 80-degree limit, with the rig 6.5 from
        // the car; a sideways drag then turns it to 115 to 122 degrees, and four idle seconds
        // bring it back behind.
        Do("drag 0 -600 1");
        Assert.Equal(80, Rig.eulerAngles.x, 0);
        Assert.Equal(6.5f, Rig.position.magnitude, 1);
        Do("drag 60 0 1");
        Assert.InRange(Rig.eulerAngles.y, 115, 122);
        Do("wait 4");
        Near(new Vector3(-6, 2, 0), Rig.position);
    }

    /// <summary>
    /// 370 loses one turn to 10 and -370 gains one to -10; 730 loses only one turn, leaving 370,
    /// which clamps to 80; -30 is below the -20 limit.
    /// </summary>
    [Theory]
    [InlineData(370, 10)]
    [InlineData(-370, -10)]
    [InlineData(730, 80)]
    [InlineData(-30, -20)]
    public void CameraAngleClampUnwrapsOneTurnThenClamps(float angle, float clamped)
    {
        Game();
        MethodInfo clamp = typeof(CarCamera).GetMethod("ClampAngle", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(clamped, (float)clamp.Invoke(CarCamera.instance, new object[] { angle, -20f, 80f }));
    }

    [Fact]
    public void CameraCyclesViewsAndTheWheelTurnsThreeTimesTheSteerAngle()
    {
        Game();
        Camera view = Rig.GetChild(0).GetComponent<Camera>();
        Do("click Camera");
        // The first click mounts the rig at the driver position with a 0.1 near plane and shows
        // the wheel; the second moves it to the wheel position at 1.3; the third frees it at 2.5.
        Assert.Equal(Car.FPS_CamPos, Rig.parent);
        Assert.Equal(0.1f, view.nearClipPlane);
        Assert.True(Shown("SteerWheel") && !Shown("CarBody") && !Shown("CarInUI"));
        Do("steer 0.5", "wait 1");
        // From the -25 degree rest tilt, a half steer turns the wheel 60 degrees.
        Assert.Equal(60, Quaternion.Angle(Quaternion.Euler(-25, 0, 0), CarCamera.instance._steerTransform.localRotation), 1);
        Do("click Camera");
        Assert.Equal(Car.Wheel_CamPos, Rig.parent);
        Assert.Equal(1.3f, view.nearClipPlane);
        Assert.True(!Shown("SteerWheel") && Shown("CarBody") && Shown("CarInUI"));
        Do("click Camera");
        Assert.Null(Rig.parent);
        Assert.Equal(2.5f, view.nearClipPlane);
    }

    [Fact]
    public void SteeringWheelWithNoRestTiltTurnsByTheSteerOnly()
    {
        Menu();
        Do("click Singleplayer");
        CarCamera.instance._steerTransform.localRotation = Quaternion.identity;
        Do("steer 0.5", "wait 1");
        Assert.Equal(60, Quaternion.Angle(Quaternion.identity, CarCamera.instance._steerTransform.localRotation), 1);
    }

    [Fact]
    public void MinimapFollowsTheCarFromAbove()
    {
        Game();
        // The minimap camera takes the car's x and z and sits at height 100, whatever the car's
        // height.
        Do("move 100 3 50 0", "wait 0.1");
        Near(new Vector3(100, 100, 50), Find("MiniMapCamera").transform.position);
    }

    [Fact]
    public void OptimizerKeepsNearSceneryOnAndFarSceneryOff()
    {
        Game();
        Assert.True(Shown("Tree") && !Shown("Barn") && !Shown("Tower"));
        Do("move 10 0 250 0", "wait 0.1");
        Assert.True(!Shown("Tree") && Shown("Barn"));
    }

    [Fact]
    public void OnlineCarLivesIntoGameIsHandedOverAndGoesWithTheRoom()
    {
        Menu();
        Do("click Multiplayer");
        GameObject car = Find(SystemInfo.deviceUniqueIdentifier);
        // Released before the second-long hand-over, the signal button keeps its plain sprite;
        // after it, a click lights the signal.
        Engine.Release(Find("LeftSignal"));
        Assert.Equal("LeftSignal", ImageOf("LeftSignal").sprite.name);
        Do("wait 1", "click LeftSignal");
        Assert.True(Shown("Back_LeftSignal"));
        // Online, Escape leaves time running, and the cameras and Car point at the spawned player
        // object, which earned 1 XP.
        Do("hold Gas 3.1", "key Escape", "wait 1");
        Assert.Equal(car.GetComponent<Car_Features>(), Car);
        Assert.Equal(car.transform, CarCamera.instance.playerCar);
        Assert.Equal(car.transform, MiniMapCamera.instanca._car);
        Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("1 XP", TextOf("XP_Text"));
        Assert.Equal(1, Time.timeScale);
        // After a restart, a second player object is made kinematic while the local car stays in
        // use; leaving to the menu destroys the local car and returns to the lobby.
        GameObject other = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Player"));
        Do("click Pause_Restart", "wait 1");
        Assert.Equal(car.GetComponent<Car_Features>(), Car);
        Assert.True(other.GetComponent<Rigidbody>().isKinematic);
        Do("click Pause", "click Pause_MainMenu", "wait 0.5");
        Assert.True(car == null && !PhotonNetwork.inRoom && PhotonNetwork.insideLobby);
    }

    [Fact]
    public void ButtonGrowsWhilePressed()
    {
        Menu();
        Engine.Press(Find("RankButton"));
        Assert.Equal(new Vector3(1.15f, 1.15f, 1.15f), Find("RankButton").transform.localScale);
        Engine.Release(Find("RankButton"));
        Assert.Equal(Vector3.one, Find("RankButton").transform.localScale);
    }

    [Fact]
    public void MenuPiecesSwingSpinAndCircle()
    {
        Menu();
        MenuManager.instance.Loading.SetActive(true);
        Transform ads = Find("AdsButton").transform, menuCamera = Find("MenuCamera").transform;
        float min = 0, max = 0, start = MathF.Atan2(menuCamera.position.x, menuCamera.position.z);
        // Sixty 0.05 s steps make 3 s; angles above 180 are mapped below 0, so a swing past plus
        // and minus 20 degrees shows in min and max.
        for (int i = 0; i < 60; i++)
        {
            Do("wait 0.05");
            float z = ads.localRotation.eulerAngles.z;
            min = Math.Min(min, z > 180 ? z - 360 : z);
            max = Math.Max(max, z > 180 ? z - 360 : z);
        }
        Assert.True(max > 20 && min < -20);
        // 180 * 3 % 360 is 180, so the spinner should read 180 degrees, while the camera's bearing
        // from atan2 of x and z grows by 30 degrees.
        Assert.Equal(360 - 180 * 3 % 360, Find("Spinner").transform.eulerAngles.z, 1);
        Assert.Equal(30, (MathF.Atan2(menuCamera.position.x, menuCamera.position.z) - start) * Mathf.Rad2Deg, 1);
    }

    class FogSeen : MonoBehaviour
    {
        public bool fog;

        void OnPreRender()
        {
            fog = RenderSettings.fog;
        }
    }

    [Fact]
    public void EachCameraRendersWithItsOwnFogFlag()
    {
        // Fog is on globally: the main view renders with it, the minimap without it, and an added
        // plain camera keeps the global value.
        Game();
        FogSeen main = Rig.GetChild(0).gameObject.AddComponent<FogSeen>(), minimap = Find("MiniMapCamera").AddComponent<FogSeen>();
        RenderSettings.fog = true;
        GameObject other = new GameObject("OtherCamera");
        other.AddComponent<Camera>();
        FogSeen plain = other.AddComponent<FogSeen>();
        Do("wait 0.1");
        Assert.True(main.fog);
        Assert.False(minimap.fog);
        Assert.True(plain.fog);
    }
}
