/*
 * Runs the driving scene. In single-player, Awake spawns the player car at SpawnPos, and Start
 * then hands it to the camera, minimap and optimizer, resets time and the pause panel, and
 * registers a one-shot XP save for the next scene change. Each frame, Update shows ads on a timer,
 * earns XP while the gas button is held, mirrors reverse onto the back lights and drives the horn.
 * UI buttons toggle the front lights, the three signal modes and the pause panel; the signal modes
 * share one blinking coroutine held in SignalIE. The pause panel's control buttons store a
 * steering mode in PlayerPrefs and copy it into RCC_Settings. XP is kept as a running total, and
 * only the part earned since the last save is passed to XP.AddXP.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the last GameManager to wake in a scene owns it.
	/// </summary>
	public static GameManager instance = null;
	/// <summary>
	/// Static, so the value the menu writes before loading the game scene survives the load; it
	/// decides whether this manager spawns the car and freezes time itself.
	/// </summary>
	public static bool isMultiplayer = false;
	/// <summary>
	/// Update and every button handler do nothing while this is null.
	/// </summary>
	public Car_Features Car = null;
	[Space]
	public Transform SpawnPos;
	[Space]
	public Image Pause_Controll0;
	public Image Pause_Controll1;
	public Image Pause_Controll2;
	public GameObject PausePanel;
    [Header("Korna")]
    public RCC_UIController HornButton;
    public AudioSource horn_source;
    [Header("Front Lights")]
    public Image FrontLightButton;
    public Sprite FrontLightButton_Normal;
    public Sprite FrontLightButton_High;
    [Header("Signals")]
    public float SignalSpeed = 0.3f;
    public AudioClip SignalSound;
    /// <summary>
    /// Created in Start as a looping child source, so the tick sound repeats for as long as a
    /// signal blinks.
    /// </summary>
    AudioSource signals_source;
    public Image RightSignalBtn;
    public Image LeftSignalBtn;
    public Image QuadSignalBtn;
    public Sprite RightSignalButton_Normal;
    public Sprite LeftSignalButton_Normal;
    public Sprite QuadSignalButton_Normal;
    public Sprite RightSignalButton_Highlighted;
    public Sprite LeftSignalButton_Highlighted;
    public Sprite QuadSignalButton_Highlighted;
    bool isRightSignal = false;
    bool isLeftSignal = false;
    bool isQuadSignal = false;
    /// <summary>
    /// Holds the single blinking routine; each signal button stops it before starting another, so
    /// two routines never drive the lamps at once.
    /// </summary>
    IEnumerator SignalIE;
    [Space]
    public Text XP_Text;
    /// <summary>
    /// XP total at the last save; XP_Int minus this is what has been earned but not yet stored.
    /// </summary>
    int XP_IntInit = 0;
    int XP_Int = 0;
    public RCC_UIController GasButton;
    /// <summary>
    /// Seconds of gas held since the last XP point; it is not cleared on release, so separate holds
    /// add up.
    /// </summary>
    float xpTime = 0;
    //ADS
    float adsTimer = 0;
    /// <summary>
    /// Seconds of scaled play time between interstitial ads.
    /// </summary>
    float adsTimerLength = 89;
    /// <summary>
    /// Blink phase, flipped on each pass of Signals; true means the next pass lights the lamps.
    /// </summary>
    bool isLightOpen = false;
    /// <summary>
    /// The chosen steering mode's button is red, the others grey.
    /// </summary>
    Color32 Pause_Controll_Active = new Color32(208, 43, 43, 255);
    Color32 Pause_Controll_Deactive = new Color32(86, 86, 86, 255);
    int GetCurControll
    {
        get
        {
            // Values outside 0..2 are reset to 0 and written back, e.g. a stored 5 reads as 0 from
            // then on.
            int i = PlayerPrefs.GetInt("cntrl", 0);
            if (i >= 3 || i <= -1)
            {
                i = 0;
                PlayerPrefs.SetInt("cntrl", 0);
            }
            return i;
        }

    }

    /// <summary>
    /// Stores any value unchecked; RefreshPauseControls reads it back through GetCurControll, so
    /// SetControll(7) ends up as mode 0.
    /// </summary>
    public void SetControll(int i)
    {
        PlayerPrefs.SetInt("cntrl", i);
        RefreshPauseControls();
    }

    /// <summary>
    /// Mode 0 enables wheel steering, 1 turns off both wheel and accelerometer steering, and 2
    /// enables the accelerometer; the same mode picks which of the three buttons gets the active
    /// colour.
    /// </summary>
    void RefreshPauseControls()
    {
        int t = GetCurControll;
        if (t == 0)
        {
            Pause_Controll0.color = Pause_Controll_Active;
            Pause_Controll1.color = Pause_Controll_Deactive;
            Pause_Controll2.color = Pause_Controll_Deactive;
            RCC_Settings.instance.useAccelerometerForSteering = false;
            RCC_Settings.instance.useSteeringWheelForSteering = true;
        }
        else if (t == 1)
        {
            Pause_Controll0.color = Pause_Controll_Deactive;
            Pause_Controll1.color = Pause_Controll_Active;
            Pause_Controll2.color = Pause_Controll_Deactive;
            RCC_Settings.instance.useAccelerometerForSteering = false;
            RCC_Settings.instance.useSteeringWheelForSteering = false;
        }
        else if (t == 2)
        {
            Pause_Controll0.color = Pause_Controll_Deactive;
            Pause_Controll1.color = Pause_Controll_Deactive;
            Pause_Controll2.color = Pause_Controll_Active;
            RCC_Settings.instance.useAccelerometerForSteering = true;
            RCC_Settings.instance.useSteeringWheelForSteering = false;
        }
    }
    void Awake()
    {
        instance = this;

        
            // Only single-player builds the car here: the Resources prefab is placed at SpawnPos,
            // its PhotonPlayerScript is destroyed and the horn source is taken from its
            // Car_Features. Start depends on Car being set by this point.
            if (!isMultiplayer)
            {
                GameObject _g = Instantiate(Resources.Load<GameObject>("Player"));
            _g.transform.position = SpawnPos.position;
            _g.transform.rotation = SpawnPos.rotation;
                Destroy(_g.GetComponent<PhotonPlayerScript>());
                _g.SetActive(true);
                Car = _g.GetComponent<Car_Features>();
            horn_source = Car.HornSource;
            }
        
        // The loaded total becomes both the running value and the save baseline, so only XP earned
        // in this scene is added later.
        XP_Int = XP.GetXP();
        XP_IntInit = XP_Int;
        RefreshXPText();
        //ADS
        if (AdsManager.instance)
        {
            AdsManager.instance.ShowInter();
        }
    }
    public void OnApplicationQuit()
    {
        // Example: loaded with 40 XP and three points earned gives 43 - 40 = 3 passed to XP.AddXP.
        int xpGained = XP_Int - XP_IntInit;
        XP.AddXP(xpGained);
    }
    void RefreshXPText()
    {
        XP_Text.text = XP_Int + " XP";
    }

    void Start()
    {
        if (!isMultiplayer)
        {
            CarCamera.instance.playerCar = Car.transform;
            CarCamera.instance.CarBody = Car.transform.GetComponent<Car_Features>().CarBody;
            MiniMapCamera.instanca._car = Car.transform;
            Optimizer.instance.SetOptimizer(Car.transform);
        }

            // Time scale survives scene loads, so a restart from the paused panel would otherwise
            // start frozen.
            Time.timeScale = 1;
            PausePanel.SetActive(false);
            RefreshPauseControls();
        // Looping and not played on creation; Signals starts it and the off branches of the signal
        // buttons stop it.
        signals_source = CreateAudioSource(true, false);
        signals_source.clip = SignalSound;
        FrontLightButton.sprite = FrontLightButton_Normal;
        // Saves the XP delta on the next active-scene change, then moves the baseline so later saves
        // do not repeat it, and removes itself so handlers from earlier loads do not pile up.
        UnityAction<Scene, Scene> saveXP = null;
        saveXP = (arg0, scene) =>
       {
           int xpGained = XP_Int - XP_IntInit;
           XP.AddXP(xpGained);
           XP_IntInit = XP_Int;
           SceneManager.activeSceneChanged -= saveXP;
       };
        SceneManager.activeSceneChanged += saveXP;
    }
    public void FrontLightsButton()
    {
        if (Car == null)
            return;
      // The lamp object's own active state decides the toggle, so the button sprite follows
      // whatever the car shows.
      if( Car.FrontLights.activeSelf)
        {
            Car.FrontLights.SetActive(false);
            FrontLightButton.sprite = FrontLightButton_Normal;
        }
        else
        {
            Car.FrontLights.SetActive(true);
            FrontLightButton.sprite = FrontLightButton_High;
        }
    }
    public AudioSource CreateAudioSource(bool isLoop, bool playOnAwake)
    {
        // The child is named after the child count before it is added, e.g. "2" when two children
        // already exist, and it sits at this object's origin.
        GameObject _g = new GameObject(transform.childCount.ToString());
        _g.transform.SetParent(transform);
        _g.transform.localPosition = Vector3.zero;
        _g.AddComponent<AudioSource>();
        _g.GetComponent<AudioSource>().loop = isLoop;
        _g.GetComponent<AudioSource>().playOnAwake = playOnAwake;
        return _g.GetComponent<AudioSource>();
    }
    void Update()
    {
        // The ad timer, XP, lights and horn all wait until a car exists.
        if (Car == null)
            return;

        //ADS
        adsTimer += Time.deltaTime;
        // Scaled delta time stops while single-player is paused, so the interval counts play time
        // only; the timer resets even when no AdsManager exists.
        if (adsTimer >= adsTimerLength)
        {
            if (AdsManager.instance)
            {
                AdsManager.instance.ShowInter();
            }
            adsTimer = 0;
        }


        if (GasButton.pressing)
        {
            xpTime += Time.deltaTime;
            // More than 3 seconds of accumulated holding earns one point; e.g. holding 2 s,
            // releasing, then holding 1.1 s more awards it.
            if (xpTime > 3)
            {
                XP_Int += 1;
                xpTime = 0;
                RefreshXPText();
            }
        }

        // The back lights are on only while the controller's direction is -1 and off for any other
        // value.
        if(Car.CarController.direction == -1)
        {
            Car.BackLights.SetActive(true);
        }
        else
        {
            Car.BackLights.SetActive(false);
        }
        

        //Korna
        if (HornButton.pressing)
        {
            // Checking isPlaying keeps a held horn from restarting its clip every frame.
            if (!horn_source.isPlaying)
            {
                horn_source.Play();
            }
        }
        else
        {
            if (horn_source.isPlaying)
            {
                horn_source.Stop();
            }
        }
        // Escape toggles, so a second press closes the pause panel again.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
    }
    /// <summary>
    /// Pressing the lit signal turns everything off. Pressing it while another signal runs switches
    /// modes without stopping the sound, since Signals plays the source again.
    /// </summary>
    public void LeftSignalButton()
    {
        if (Car == null)
            return;
        if (!isLeftSignal)
        {
            isRightSignal = false;
            isLeftSignal = true;
            isQuadSignal = false;
            RightSignalBtn.sprite = RightSignalButton_Normal;
            LeftSignalBtn.sprite = LeftSignalButton_Highlighted;
            QuadSignalBtn.sprite = QuadSignalButton_Normal;

            // Stopping the old routine can leave its lamps lit; Signals clears them when it
            // starts.
            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            SignalIE = Signals(0);
            StartCoroutine(SignalIE);
        }
        else
        {
            // Turning off clears all four lamps because the stopped routine may have left any of
            // them on.
            signals_source.Stop();
            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            LeftSignalBtn.sprite = LeftSignalButton_Normal;
            isLeftSignal = false;
            Car.Back_LeftSignal.SetActive(false);
            Car.Back_RightSignal.SetActive(false);
            Car.Front_LeftSignal.SetActive(false);
            Car.Front_RightSignal.SetActive(false);
        }
    }
    /// <summary>
    /// Same toggle as LeftSignalButton, using the right lamps and code 1.
    /// </summary>
    public void RightSignalButton()
    {
        if (Car == null)
            return;
        if (!isRightSignal)
        {
            isRightSignal = true;
            isLeftSignal = false;
            isQuadSignal = false;
            RightSignalBtn.sprite = RightSignalButton_Highlighted;
            LeftSignalBtn.sprite = LeftSignalButton_Normal;
            QuadSignalBtn.sprite = QuadSignalButton_Normal;

            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            SignalIE = Signals(1);
            StartCoroutine(SignalIE);
        }
        else
        {
            signals_source.Stop();
            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            RightSignalBtn.sprite = RightSignalButton_Normal;
            isRightSignal = false;
            Car.Back_LeftSignal.SetActive(false);
            Car.Back_RightSignal.SetActive(false);
            Car.Front_LeftSignal.SetActive(false);
            Car.Front_RightSignal.SetActive(false);
        }
    }
    /// <summary>
    /// Same toggle as LeftSignalButton for code 2, which blinks all four lamps.
    /// </summary>
    public void QuadSignalButton()
    {
        if (Car == null)
            return;
        if (!isQuadSignal)
        {
            isRightSignal = false;
            isLeftSignal = false;
            isQuadSignal = true;

            RightSignalBtn.sprite = RightSignalButton_Normal;
            LeftSignalBtn.sprite = LeftSignalButton_Normal;
            QuadSignalBtn.sprite = QuadSignalButton_Highlighted;

            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            SignalIE = Signals(2);
            StartCoroutine(SignalIE);
        }
        else
        {
            signals_source.Stop();
            if (SignalIE != null)
            {
                StopCoroutine(SignalIE);
                SignalIE = null;
            }
            QuadSignalBtn.sprite = QuadSignalButton_Normal;
            isQuadSignal = false;
            Car.Back_LeftSignal.SetActive(false);
            Car.Back_RightSignal.SetActive(false);
            Car.Front_LeftSignal.SetActive(false);
            Car.Front_RightSignal.SetActive(false);


        }
    }
    /// <summary>
    /// Loops until stopped through SignalIE: each pass sets the lamps and sprite from the phase,
    /// flips it and waits SignalSpeed seconds (0 left lamps, 1 right, 2 all four). With 0.3 s the
    /// lamps are on 0.3 s and off 0.3 s; WaitForSeconds uses scaled time, so blinking freezes while
    /// single-player is paused.
    /// </summary>
    IEnumerator Signals(int lightCode /*0 = sol|1=sag|2=dort*/)
    {
        // A switch from another signal may have stopped its routine with its lamps lit.
        Car.Back_LeftSignal.SetActive(false);
        Car.Back_RightSignal.SetActive(false);
        Car.Front_LeftSignal.SetActive(false);
        Car.Front_RightSignal.SetActive(false);
        // Starting in the lit phase makes the lamps come on as soon as the button is pressed.
        isLightOpen = true;
        signals_source.Play();
        while (true)
        {
            if (lightCode == 0)
            {
                if (isLightOpen)
                {
                    LeftSignalBtn.sprite = LeftSignalButton_Highlighted;
                    Car.Back_LeftSignal.SetActive(true);
                    Car.Front_LeftSignal.SetActive(true);
                }
                else
                {
                    LeftSignalBtn.sprite = LeftSignalButton_Normal;
                    Car.Back_LeftSignal.SetActive(false);
                    Car.Front_LeftSignal.SetActive(false);
                }
            }
            else if (lightCode == 1)
            {
                if (isLightOpen)
                {
                    RightSignalBtn.sprite = RightSignalButton_Highlighted;
                    Car.Back_RightSignal.SetActive(true);
                    Car.Front_RightSignal.SetActive(true);
                }
                else
                {
                    RightSignalBtn.sprite = RightSignalButton_Normal;
                    Car.Back_RightSignal.SetActive(false);
                    Car.Front_RightSignal.SetActive(false);
                }
            }
            else if (lightCode == 2)
            {
                if (isLightOpen)
                {
                    QuadSignalBtn.sprite = QuadSignalButton_Highlighted;
                    Car.Back_LeftSignal.SetActive(true);
                    Car.Back_RightSignal.SetActive(true);
                    Car.Front_LeftSignal.SetActive(true);
                    Car.Front_RightSignal.SetActive(true);
                }
                else
                {
                    QuadSignalBtn.sprite = QuadSignalButton_Normal;
                    Car.Back_LeftSignal.SetActive(false);
                    Car.Back_RightSignal.SetActive(false);
                    Car.Front_LeftSignal.SetActive(false);
                    Car.Front_RightSignal.SetActive(false);
                }
            }
            isLightOpen = !isLightOpen;
            yield return new WaitForSeconds(SignalSpeed);
        }
    }
    /// <summary>
    /// Restart stores the earned XP and moves the baseline first, so the scene-change handler
    /// registered in Start adds zero for the same points; Main Menu leaves the save to that
    /// handler.
    /// </summary>
    public void ButtonEvents(string _event)
    {
        switch (_event)
        {
            case "Pause_Restart":
                int xpGained = XP_Int - XP_IntInit;
                XP.AddXP(xpGained);
                XP_IntInit = XP_Int;
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                break;
            case "Pause_MainMenu":
                SceneManager.LoadScene("Menu");
                break;
        }
    }
    /// <summary>
    /// Time is frozen only in single-player; in multiplayer the panel opens while time keeps
    /// running.
    /// </summary>
    public void Pause()
    {
        if (PausePanel.activeSelf)
        {
            if (!isMultiplayer)
            {
                Time.timeScale = 1;
            }
            PausePanel.SetActive(false);
        }
        else
        {
            if (!isMultiplayer)
            {
                Time.timeScale = 0;
            }
            PausePanel.SetActive(true);
        }
        // Re-reads the stored mode on each toggle so the highlighted button matches PlayerPrefs.
        RefreshPauseControls();
    }
}
