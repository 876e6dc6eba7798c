/*
 * Game-scene tests that reach the Game scene from the menu through the Play helpers. They issue
 * scripted clicks, waits, key presses and held buttons, then read back scene objects, PlayerPrefs,
 * static settings and the engine log. Menu and Game rewrite the stored prefs before each start, so
 * a test's stored values come only from its own arguments. The cases cover the offline car
 * hand-over, steering modes, pause, saving session XP, lights, signals, horn, reverse lights and
 * interstitial timing.
 */
using UnityEngine;
using Xunit;

public class DrivingTests : Play
{
    [Fact]
    public void GameStartPlacesTheOfflineCarAndHandsItOver()
    {
        Menu("XP\t7");
        // No wait follows the click, so the car is checked before hand-over: still kinematic, with
        // no network script, at its spawn point, and with the first interstitial already logged.
        Do("click Singleplayer");
        Assert.True(Car.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(Car.GetComponent<PhotonPlayerScript>());
        Assert.Equal(new Vector3(10, 0.5f, 20), Car.transform.position);
        Assert.Equal(1, Logged("interstitial shown"));
        // Half a second later the cameras follow this car, its physics is live, the stored 7 XP is
        // shown and time runs.
        Do("wait 0.5");
        Assert.Equal(Car.transform, CarCamera.instance.playerCar);
        Assert.Equal(Car.transform, MiniMapCamera.instanca._car);
        Assert.False(Car.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("7 XP", TextOf("XP_Text"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("PausePanel") || Shown("BackLights") || Shown("Front_LeftSignal") || Shown("Back_RightSignal"));
        Assert.True(Car.FrontLights.activeSelf);
        // Only the horizontal offset is measured, so the camera's height does not change the
        // expected distance of 6.
        Vector3 behind = Car.transform.position - Find("CarCamera").transform.position;
        Assert.Equal(6, new Vector3(behind.x, 0, behind.z).magnitude, 3);
    }

    /// <summary>
    /// Each row pairs a control button with the stored mode and the accelerometer and wheel flags
    /// it sets; only mode 0 turns the wheel on.
    /// </summary>
    [Theory]
    [InlineData("Control0", 0, false, true)]
    [InlineData("Control1", 1, false, false)]
    [InlineData("Control2", 2, true, false)]
    public void SteeringModeMarksTheChoiceAndSetsTheFlags(string button, int mode, bool accelerometer, bool wheel)
    {
        Game();
        Do("click Pause", "click " + button);
        Assert.Equal(mode, PlayerPrefs.GetInt("cntrl"));
        for (int i = 0; i < 3; i++)
        {
            // The chosen button's red channel reads 208 and the other two read 86.
            Assert.Equal(i == mode ? 208 : 86, ImageOf("Control" + i).color.r);
        }
        Assert.Equal(accelerometer, RCC_Settings.instance.useAccelerometerForSteering);
        Assert.Equal(wheel, RCC_Settings.instance.useSteeringWheelForSteering);
    }

    [Fact]
    public void StoredSteeringModeOutOfRangeFallsBackToZeroAndIsWrittenBack()
    {
        // A stored 3 is outside 0 to 2, so it becomes 0, is saved back, and gives mode 0's wheel
        // steering; reading with a -1 default shows the key exists.
        Game("cntrl\t3");
        Assert.Equal(0, PlayerPrefs.GetInt("cntrl", -1));
        Assert.True(RCC_Settings.instance.useSteeringWheelForSteering);
    }

    [Fact]
    public void PauseStopsAndRestartsTimeOffline()
    {
        Game();
        Do("key Escape");
        Assert.True(Shown("PausePanel"));
        Assert.Equal(0, Time.timeScale);
        Do("click Pause");
        Assert.False(Shown("PausePanel"));
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>
    /// Case 2 earns one XP before and one after a restart, then ends the session through the main
    /// menu twice and a quit, yet the total rises by exactly 2 over the stored 5.
    /// </summary>
    [Theory]
    [InlineData(1, "click Pause_Restart", "wait 1")]
    [InlineData(1, "click Pause_MainMenu", "wait 1")]
    [InlineData(1, "quit")]
    [InlineData(2, "click Pause_Restart", "wait 1", "hold Gas 3.1", "click Pause", "click Pause_MainMenu", "wait 1",
        "click Singleplayer", "wait 1", "click Pause", "click Pause_MainMenu", "wait 1", "quit")]
    public void SessionXPIsSavedOnceHoweverTheSessionEnds(int total, params string[] end)
    {
        Game("XP\t5");
        Do("hold Gas 3.1", "click Pause");
        Do(end);
        Assert.Equal(5 + total, XP.GetXP());
    }

    [Fact]
    public void FrontLightsToggleLampsAndSprite()
    {
        Game();
        Do("click FrontLights");
        Assert.False(Car.FrontLights.activeSelf);
        Assert.Equal("FrontLightButton_Normal", ImageOf("FrontLights").sprite.name);
        Do("click FrontLights");
        Assert.True(Car.FrontLights.activeSelf);
        Assert.Equal("FrontLightButton_High", ImageOf("FrontLights").sprite.name);
    }

    [Fact]
    public void SignalsBlinkSwitchOverAndStop()
    {
        Game();
        Do("click LeftSignal");
        Assert.True(Shown("Front_LeftSignal") && Shown("Back_LeftSignal") && GameManager.instance.transform.GetChild(0).GetComponent<AudioSource>().isPlaying);
        Assert.Equal("LeftSignalButton_Highlighted", ImageOf("LeftSignal").sprite.name);
        Do("wait 0.3");
        Assert.False(Shown("Front_LeftSignal"));
        // Clicking the other side switches both lamps over rather than lighting both sides.
        Do("wait 0.3", "click RightSignal");
        Assert.False(Shown("Front_LeftSignal") || Shown("Back_LeftSignal"));
        Assert.True(Shown("Front_RightSignal") && Shown("Back_RightSignal"));
        Do("wait 0.3");
        Assert.False(Shown("Front_RightSignal"));
        // Clicking the lit side again stops it, and a second later neither right lamp nor the
        // signal sound is on.
        Do("wait 0.3", "click RightSignal", "wait 1");
        Assert.False(Shown("Front_RightSignal") || Shown("Back_RightSignal") || GameManager.instance.transform.GetChild(0).GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void SignalsFreezeWhilePausedOffline()
    {
        Game();
        // With time stopped by the pause, lamps lit by the quad signal are still shown a second
        // later.
        Do("click QuadSignal", "click Pause", "wait 1");
        Assert.True(Shown("Front_LeftSignal") && Shown("Back_RightSignal"));
    }

    [Fact]
    public void HornPlaysWhileHeld()
    {
        Game();
        Engine.Press(Find("Horn"));
        Do("wait 0.2");
        Assert.True(Car.HornSource.isPlaying);
        Engine.Release(Find("Horn"));
        Do("wait 0.1");
        Assert.False(Car.HornSource.isPlaying);
    }

    [Theory]
    [InlineData(2.9, 0)]
    [InlineData(3.02, 1)]
    [InlineData(7, 2)]
    public void GasGivesOneXPForEachStretchOverThreeSeconds(float seconds, int xp)
    {
        Game();
        Do($"hold Gas {seconds}");
        Assert.Equal(xp + " XP", TextOf("XP_Text"));
    }

    [Fact]
    public void BackLightsOnInReverse()
    {
        Game();
        Do("direction -1", "wait 0.1");
        Assert.True(Shown("BackLights"));
        Do("direction 1", "wait 0.1");
        Assert.False(Shown("BackLights"));
    }

    [Fact]
    public void InterstitialEvery89SecondsOfUnpausedDriving()
    {
        Game();
        // The ad shown at game start is the first. Game's 1 s wait plus 88.5 s passes 89 s of
        // driving and gives the second, with no undestroyed ad left behind. The 100 paused seconds
        // do not count, so the 0.5 s left over plus 80 s stays under 89, and only the next 10 s
        // brings the third.
        int held = GoogleMobileAds.Api.InterstitialAd.undestroyed;
        Do("wait 88.5");
        Assert.Equal(2, Logged("interstitial shown"));
        Assert.Equal(held, GoogleMobileAds.Api.InterstitialAd.undestroyed);
        Do("click Pause", "wait 100", "click Pause", "wait 80");
        Assert.Equal(2, Logged("interstitial shown"));
        Do("wait 10");
        Assert.Equal(3, Logged("interstitial shown"));
    }
}
