// The host's part that Unity's editor and player do for the game: builds the Menu and Game scenes
// and the Player prefab as the editor holds them, loads Menu, then plays typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each scene is built from code, in the shape the game's scripts look for. Each typed line becomes
/// engine input (pointer presses, keys or waits) or a direct write to the player's car or Photon's
/// room table.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed for an unknown command and for any command whose words are missing or do not parse.
    /// For drag, DX and DY are totals for the whole drag, which are split across its frames.
    /// </summary>
    const string Usage = "commands: click NAME | hold NAME SECONDS | drag DX DY SECONDS | key Escape | steer VALUE"
        + " | direction 1|-1 | move X Y Z YAW | room NAME PLAYERS | wait SECONDS | show | quit";

    public static void Main()
    {
        Setup();
        Engine.Play("Menu");
        // The menu's first half second, as a player sees it before touching anything.
        Engine.Run(0.5f);
        // The loop ends at the end of input, or once Application.Quit has set Engine.quit, which
        // can happen inside any command that runs frames.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
        {
            Command(line);
        }
    }

    /// <summary>
    /// Registering only stores the builders. A scene is built when Play or a scene load asks for
    /// its name, and the prefab is built on its first lookup.
    /// </summary>
    public static void Setup()
    {
        Application.identifier = "com.example.truckdriving";
        Engine.Scene("Menu", BuildMenu);
        Engine.Scene("Game", BuildGame);
        Engine.Prefab("Player", BuildPlayer);
    }

    /// <summary>Plays one typed command; a click or key runs one frame for its effect.</summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so runs of spaces are fine. A blank line gives an empty
        // array, whose FirstOrDefault is null and falls to the default case.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parses word i with the invariant culture, so decimals always use a dot. A missing word
        // throws IndexOutOfRangeException and a bad number throws FormatException, and both are
        // caught below as usage errors.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        // With no GameManager instance, no car on it, or no controller on the car, this throws
        // KeyNotFoundException. Its message is printed instead of the usage text.
        RCC_CarControllerV3 Car() => (GameManager.instance ? GameManager.instance.Car : null)?.CarController ?? throw new KeyNotFoundException("no car here");
        try
        {
            switch (w.FirstOrDefault())
            {
                // Press and Release come at once and are followed by one frame, so anything that
                // reacts in Update or a coroutine sees the click. The Release is what fires the
                // Button's onClick.
                case "click":
                    Engine.Press(Find(w[1]));
                    Engine.Release(Find(w[1]));
                    Engine.Run(1 / 60f);
                    break;
                // The object is looked up once, so the same one is released after the wait. For
                // example, "hold Gas 2" runs 120 frames while it is pressed.
                case "hold":
                    GameObject held = Find(w[1]);
                    Engine.Press(held);
                    Engine.Run(F(2));
                    Engine.Release(held);
                    break;
                // A drag always starts on RotateArea. The per-frame delta is the total divided by
                // the frame count: "drag 120 0 2" gives 120 frames of 1 unit in X.
                case "drag":
                    GameObject area = Find("RotateArea");
                    float frames = MathF.Round(F(3) * 60);
                    Engine.Press(area);
                    Engine.touch = new Touch { deltaPosition = new Vector2(F(1) / frames, F(2) / frames) };
                    Engine.Run(F(3));
                    // The touch is cleared before the release, so no later frame sees a leftover
                    // delta.
                    Engine.touch = default;
                    Engine.Release(area);
                    break;
                case "key":
                    // Enum.Parse throws ArgumentException for an unknown key name. The key is only
                    // queued here, and the frame that follows moves it into that frame's keys.
                    Engine.Key(Enum.Parse<KeyCode>(w[1]));
                    Engine.Run(1 / 60f);
                    break;
                case "steer":
                    // The value is written straight into the controller without running a frame,
                    // so it takes effect on the next command that runs frames.
                    Car().steerInput = F(1);
                    break;
                case "direction":
                    // The cast truncates, so 0.9 gives 0.
                    Car().direction = (int)F(1);
                    break;
                case "move":
                    // Car() is looked up once per write. The yaw goes into Y of the Euler angles,
                    // so "move 0 0 0 90" faces the car along +X.
                    Car().transform.position = new Vector3(F(1), F(2), F(3));
                    Car().transform.rotation = Quaternion.Euler(0, F(4), 0);
                    break;
                case "room":
                    // Adds a visible room that another player holds, for the lobby to list. A
                    // non-integer player count throws FormatException and is treated as a usage
                    // error.
                    PhotonNetwork.AddRoom(w[1], int.Parse(w[2]));
                    break;
                case "wait":
                    Engine.Run(F(1));
                    break;
                case "show":
                    Console.Write(Engine.Show());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine(Usage);
        }
        catch (KeyNotFoundException e)
        {
            Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// Engine.Find matches active objects only, so a button in a hidden panel counts as not shown.
    /// When names repeat, the first active match wins.
    /// </summary>
    static GameObject Find(string name) => Engine.Find(name) ?? throw new KeyNotFoundException("nothing named " + name + " is shown");

    /// <summary>
    /// With ui set, the object gets a RectTransform instead of a plain Transform, and Show then
    /// prints no position for it as a root. A null parent leaves the object a root.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool ui = false)
    {
        var g = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }

    /// <summary>A button named after the event it sends, its OnClick wired to the handler.</summary>
    static GameObject Button(string name, Transform parent, Action onClick)
    {
        // Engine's blocking check skips objects that carry a Button, so a button's Image never
        // hides controls drawn under it.
        GameObject g = Make(name, parent, true);
        g.AddComponent<Image>().sprite = new Sprite { name = name };
        g.AddComponent<Button>().onClick.AddListener(onClick);
        g.AddComponent<ButtonClick>();
        return g;
    }

    /// <summary>Blank sprites and clips named after the fields that hold them.</summary>
    static void Blank(object target)
    {
        // GetFields without flags sees public fields only, static ones included. Fields of other
        // types are left untouched.
        foreach (FieldInfo f in target.GetType().GetFields())
        {
            if (f.FieldType == typeof(Sprite))
                f.SetValue(target, new Sprite { name = f.Name });
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(target, new AudioClip { name = f.Name });
        }
    }

    static void BuildMenu()
    {
        var cam = new GameObject("MenuCamera");
        cam.transform.position = new Vector3(0, 10, -30);
        cam.AddComponent<Camera>();
        cam.AddComponent<FogLayer>().isFog = true;
        cam.AddComponent<MenuCameraScript>().COM = new GameObject("COM").transform;
        Transform canvas = Make("Canvas", null, true).transform;
        var menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        menu.XPText = Make("XPText", canvas, true).AddComponent<Text>();
        // C# gives the foreach variable a fresh copy on each pass, so each lambda sends its own
        // button's name.
        foreach (string name in new[] { "AboutButton", "ExitButton", "AchivementButton", "RankButton", "Singleplayer", "Multiplayer" })
        {
            Button(name, canvas, () => menu.OnButtonPress(name));
        }
        menu.WatchVideoAdsButton = Button("AdsButton", canvas, () => menu.OnButtonPress("AdsButton"));
        menu.WatchVideoAdsButton.AddComponent<ButtonTweenAnim>();
        menu.Loading = Make("Loading", canvas, true);
        Make("Spinner", menu.Loading.transform, true).AddComponent<LoadingRotator>();
        // It is made after the menu buttons, so it is drawn over them. An Image without a Button
        // drawn later is what Engine counts as taking a press.
        menu.Dialogs_Obstacle = Make("Dialogs_Obstacle", canvas, true).AddComponent<Image>();
        menu.Dialogs_Root = (RectTransform)Make("Dialogs_Root", canvas, true).transform;
        menu.Dialogs_Body = Make("Dialogs_Body", menu.Dialogs_Root, true).AddComponent<Image>();
        // Not a raycast target, so under Engine's draw-order check it never blocks the buttons
        // drawn before it.
        menu.Dialogs_Body.raycastTarget = false;
        menu.Dialogs_Title = Make("Dialogs_Title", menu.Dialogs_Root, true).AddComponent<Text>();
        menu.Dialogs_About = Make("Dialogs_About", menu.Dialogs_Root, true);
        menu.Dialogs_Exit = Make("Dialogs_Exit", menu.Dialogs_Root, true);
        Button("AboutBack", menu.Dialogs_About.transform, () => menu.OnButtonPress("AboutBack"));
        Button("Exit_Yes", menu.Dialogs_Exit.transform, () => menu.OnButtonPress("Exit_Yes"));
        Button("Exit_No", menu.Dialogs_Exit.transform, () => menu.OnButtonPress("Exit_No"));
    }

    /// <summary>
    /// GameManager is blanked before its other fields are set, so these assignments replace
    /// nothing. The car is not part of this scene.
    /// </summary>
    static void BuildGame()
    {
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        Blank(gm);
        gm.SpawnPos = new GameObject("SpawnPos").transform;
        // Spawn point at (10, 0.5, 20) with yaw 90, facing +X.
        gm.SpawnPos.position = new Vector3(10, 0.5f, 20);
        gm.SpawnPos.rotation = Quaternion.Euler(0, 90, 0);
        Transform canvas = Make("Canvas", null, true).transform;
        gm.XP_Text = Make("XP_Text", canvas, true).AddComponent<Text>();
        gm.PausePanel = Make("PausePanel", canvas, true);
        Button("Pause_Restart", gm.PausePanel.transform, () => gm.ButtonEvents("Pause_Restart"));
        Button("Pause_MainMenu", gm.PausePanel.transform, () => gm.ButtonEvents("Pause_MainMenu"));
        // Each control button passes its index, 0 to 2, to SetControll, and its Image is kept on
        // the manager.
        gm.Pause_Controll0 = Button("Control0", gm.PausePanel.transform, () => gm.SetControll(0)).GetComponent<Image>();
        gm.Pause_Controll1 = Button("Control1", gm.PausePanel.transform, () => gm.SetControll(1)).GetComponent<Image>();
        gm.Pause_Controll2 = Button("Control2", gm.PausePanel.transform, () => gm.SetControll(2)).GetComponent<Image>();
        gm.FrontLightButton = Button("FrontLights", canvas, gm.FrontLightsButton).GetComponent<Image>();
        gm.LeftSignalBtn = Button("LeftSignal", canvas, gm.LeftSignalButton).GetComponent<Image>();
        gm.RightSignalBtn = Button("RightSignal", canvas, gm.RightSignalButton).GetComponent<Image>();
        gm.QuadSignalBtn = Button("QuadSignal", canvas, gm.QuadSignalButton).GetComponent<Image>();
        // Horn and Gas have no Button, only RCC_UIController, which sets pressing on pointer down
        // and clears it on pointer up. "hold Gas 2" keeps it pressed for 120 frames, while a click
        // clears it before any frame runs.
        gm.HornButton = Make("Horn", canvas, true).AddComponent<RCC_UIController>();
        gm.GasButton = Make("Gas", canvas, true).AddComponent<RCC_UIController>();
        Button("Pause", canvas, gm.Pause);
        // Made last on the canvas, so it is drawn over every control. Since it has no Image, it
        // never blocks them.
        Make("RotateArea", canvas, true).AddComponent<UISmoothRotator>();

        var rig = new GameObject("CarCamera");
        // The Camera sits on this child, while CarCamera sits on the rig root.
        GameObject view = Make("MainCamera", rig.transform);
        view.AddComponent<Camera>();
        view.AddComponent<FogLayer>().isFog = true;
        var carCamera = rig.AddComponent<CarCamera>();
        carCamera.CarInUI = Make("CarInUI", rig.transform);
        carCamera.SteerWheel = Make("SteerWheel", rig.transform);
        carCamera._steerTransform = Make("Wheel", carCamera.SteerWheel.transform).transform;
        carCamera._steerTransform.localRotation = Quaternion.Euler(-25, 0, 0);
        // Hidden at start, so SteerWheel and its Wheel child are neither found nor woken until
        // they are activated.
        carCamera.SteerWheel.SetActive(false);
        Button("Camera", canvas, () => carCamera.ChangeCamera());

        // The minimap camera looks straight down from a height of 100. Its FogLayer keeps its
        // default isFog, unlike the other two cameras.
        GameObject minimap = new GameObject("MiniMapCamera");
        minimap.transform.position = new Vector3(0, 100, 0);
        minimap.transform.rotation = Quaternion.Euler(90, 0, 0);
        minimap.AddComponent<Camera>();
        minimap.AddComponent<FogLayer>();
        minimap.AddComponent<MiniMapCamera>();

        var optimizer = new GameObject("Optimizer").AddComponent<Optimizer>();
        // Each tuple is a name, X and Z. From the spawn point, Tree is about 20 away, Barn 240 and
        // Tower 390, so with the default Distance of 200 only Tree stays on. ToArray runs the
        // Select now, inside the scene build.
        optimizer.Objects = new[] { ("Tree", 30f, 20f), ("Barn", 10f, 260f), ("Tower", 400f, 20f) }.Select(s =>
        {
            GameObject g = Make(s.Item1, optimizer.transform);
            g.transform.position = new Vector3(s.Item2, 0, s.Item3);
            return g;
        }).ToArray();
    }

    static GameObject BuildPlayer()
    {
        var player = new GameObject("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<RCC_CarControllerV3>();
        player.AddComponent<PhotonView>();
        player.AddComponent<PhotonPlayerScript>();
        var car = player.AddComponent<Car_Features>();
        // Every public GameObject field of Car_Features gets its own empty child named after that
        // field.
        foreach (FieldInfo f in typeof(Car_Features).GetFields().Where(f => f.FieldType == typeof(GameObject)))
        {
            f.SetValue(car, Make(f.Name, player.transform));
        }
        car.FPS_CamPos = Make("FPS_CamPos", player.transform).transform;
        // Local offsets, so these camera points move with the car.
        car.FPS_CamPos.localPosition = new Vector3(-0.4f, 1.6f, 0.8f);
        car.Wheel_CamPos = Make("Wheel_CamPos", player.transform).transform;
        car.Wheel_CamPos.localPosition = new Vector3(1.2f, 0.6f, 2.4f);
        car.HornSource = Make("HornSource", player.transform).AddComponent<AudioSource>();
        car.HornSource.clip = new AudioClip { name = "Horn" };
        car._PointMesh = Make("Point", player.transform).AddComponent<MeshRenderer>();
        return player;
    }
}
