/*
 * Drives the menu scene. Start connects to Photon if needed, leaves any room still joined, reports
 * XP achievements and polls the video-ad button every 0.3 s. OnButtonPress routes the UI buttons;
 * the About and Exit dialogs share one panel animated by OpenOrCloseDialog through the single
 * DialogIE slot. Multiplayer joins or creates a room, and success lands in OnJoinedRoom, which
 * loads the game scene. The Photon failure callbacks and the 10-second timeout in Update hide the
 * loading screen and reset the timeout state; connection failures also disable Multiplayer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using System;
using System.Globalization;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;
    public Text XPText;
    public Image Dialogs_Obstacle;
    public Image Dialogs_Body;
    public RectTransform Dialogs_Root;
    public Text Dialogs_Title;
    public GameObject Dialogs_About;
    public GameObject Dialogs_Exit;
    public GameObject WatchVideoAdsButton;
    public GameObject Loading;
    /// <summary>
    /// Holds at most one dialog animation; each dialog button stops the running one, so two never
    /// move the panel together.
    /// </summary>
    IEnumerator DialogIE;
    bool loading_active = false;
    /// <summary>
    /// Set by connection failures and never cleared here, so Multiplayer stays inert until this
    /// scene loads again.
    /// </summary>
    bool failLoadLobby = false;
    float timeOut = 0;
    /// <summary>
    /// Only the create-room path starts the 10-second timeout.
    /// </summary>
    bool StartTimeOut = false;

    public void OnJoinedLobby()
    {
        Debug.Log("Lobby");
    }
    public void OnJoinedRoom()
    {
        // Set before the scene load so the game's GameManager skips its single-player spawn and
        // time freezing.
        GameManager.isMultiplayer = true;
        // The player is created over the network at a fixed start position and named on all
        // clients with this device's identifier before the game scene loads.
        GameObject p = PhotonNetwork.Instantiate("Player", new Vector3(905.442f, 8.09f, 1.696f), Quaternion.identity, 0);
        p.GetComponent<PhotonView>().RPC("ChangeName", PhotonTargets.All, SystemInfo.deviceUniqueIdentifier);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
    }
    public void OnPhotonJoinRoomFailed()
    {
        if (loading_active)
        {
            Loading.SetActive(false);
        }
        loading_active = false;
        StartTimeOut = false;
        timeOut = 0;
    }
    /// <summary>
    /// Unlike a failed join, connection-level failures also set failLoadLobby.
    /// </summary>
    public void OnConnectionError()
    {
        failLoadLobby = true;
        if (loading_active)
        {
            Loading.SetActive(false);
        }
        loading_active = false;
        StartTimeOut = false;
        timeOut = 0;
    }
    public void OnDisconnectedFromPhoton()
    {
        failLoadLobby = true;
        if (loading_active)
        {
            Loading.SetActive(false);
        }
        loading_active = false;
        StartTimeOut = false;
        timeOut = 0;
    }
    public void OnFailedToConnectToPhoton()
    {
        failLoadLobby = true;
        if (loading_active)
        {
            Loading.SetActive(false);
        }
        loading_active = false;
        StartTimeOut = false;
        timeOut = 0;
    }
    void Awake()
    {
        instance = this;
        // Starts the dialog hidden: no fill, not blocking clicks, and the panel moved off to x =
        // -1800, the spot OpenOrCloseDialog closes back to.
        Dialogs_Body.fillAmount = 0;
        Dialogs_Obstacle.raycastTarget = false;
        Dialogs_Root.localPosition = new Vector3(-1800, Dialogs_Root.localPosition.y, Dialogs_Root.localPosition.z);
    }
    void Start()
    {
        // Resets time scale in case the game was left while paused; the dialog animations use
        // scaled time and would not move at 0.
        Time.timeScale = 1;
        Dialogs_About.SetActive(false);
        Loading.SetActive(false);
        Dialogs_Exit.SetActive(false);
        WatchVideoAdsButton.SetActive(false);
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings("Truck");
        }
        // Leaves any room still joined, such as the one used by a multiplayer game.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        RefreshXP();
        // Polled every 0.3 s so the ad button appears once ads initialise or the one-minute wait
        // ends.
        InvokeRepeating("StatusOfVideoADS", 0f, 0.3f);
        GooglePlayGames.PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => { });
        StartCoroutine(SendDownloadEvent());
        int _xp = XP.GetXP();
        // Thresholds are checked separately, so e.g. 5000 XP requests the 100, 500, 1000 and 5000
        // unlocks on every start; nothing is sent unless the player is authenticated.
        if (_xp >= 100) //100 XP
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_XP_100_ID", (b) => { });
            }
        }
        if (_xp >= 500) // 500 XP
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_XP_500_ID", (b) => { });
            }
        }
        if (_xp >= 1000)// 1000 XP
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_XP_1000_ID", (b) => { });
            }
        }
        if (_xp >= 5000) // 5K XP 
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_XP_5000_ID", (b) => { });
            }
        }
        if (_xp >= 10000) // 10K XP
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_XP_10000_ID", (b) => { });
            }
        }
    }
    IEnumerator SendDownloadEvent()
    {
        // The flag is stored only when the reply contains "success", so a failed send is retried
        // on the next menu start.
        if (PlayerPrefs.GetInt("SendedDownloadEvent") == 0)
        {
            WWWForm form = new WWWForm();
            string url = "http://games.example/appsystem/Unity.php";
            form.AddField("Action", "AddDownload");
            form.AddField("package", Application.identifier);
            WWW www = new WWW(url, form);
            yield return www;
            if (www.text == "success" || www.text.Contains("success"))
            {
                PlayerPrefs.SetInt("SendedDownloadEvent", 1);
                PlayerPrefs.Save();
            }
        }
        else
        {
            yield break;
        }
    }
    void StatusOfVideoADS()
    {
        // A saved watch time is parsed with the format AdsButton writes; if less than a minute has
        // passed, e.g. 40 seconds, the button stays hidden whatever the ad state.
        if (PlayerPrefs.GetString("LastVideoWatchDate").Length > 5)
        {
            DateTime lastwatchDate = DateTime.ParseExact(PlayerPrefs.GetString("LastVideoWatchDate"), "dd.MM.yyyy HH.mm.ss", CultureInfo.InvariantCulture);
            DateTime now = DateTime.Now;
            TimeSpan diffBetween = now - lastwatchDate;

            if (diffBetween.TotalMinutes < 1)
            {
                WatchVideoAdsButton.gameObject.SetActive(false);
                return;
            }
        }
        // Otherwise the button simply mirrors whether the ad service has initialised.
        if (AdsManager.instance.IsInitializedUnityAds())
        {
            WatchVideoAdsButton.SetActive(true);
        }
        else
        {
            WatchVideoAdsButton.SetActive(false);
        }
    }
    void Update()
    {
        if (StartTimeOut)
        {
            timeOut += Time.deltaTime;
        }
        // After 10 s waiting on CreateRoom, the loading screen is hidden and the connection
        // dropped.
        if (StartTimeOut && timeOut > 10.0f)
        {
            Loading.SetActive(false);
            PhotonNetwork.Disconnect();
            timeOut = 0;
            StartTimeOut = false;
        }
    }

    public void OnButtonPress(string _event)
    {
        switch (_event)
        {
            // Each dialog case stops any running animation before starting its own, so a quick
            // open then close ends in the closed state.
            case "AboutButton":
                if (DialogIE != null)
                {
                    StopCoroutine(DialogIE);
                    DialogIE = null;
                }
                DialogIE = OpenOrCloseDialog(DialogType.About, "About", true);
                StartCoroutine(DialogIE);
                break;
            case "ExitButton":
                if (DialogIE != null)
                {
                    StopCoroutine(DialogIE);
                    DialogIE = null;
                }
                DialogIE = OpenOrCloseDialog(DialogType.Exit, "Exit", true);
                StartCoroutine(DialogIE);
                break;
            case "Exit_Yes":
                Application.Quit();
                break;
            case "Exit_No":
                if (DialogIE != null)
                {
                    StopCoroutine(DialogIE);
                    DialogIE = null;
                }
                DialogIE = OpenOrCloseDialog(DialogType.Exit, "Exit", false);
                StartCoroutine(DialogIE);
                break;
            case "AboutBack":
                if (DialogIE != null)
                {
                    StopCoroutine(DialogIE);
                    DialogIE = null;
                }
                DialogIE = OpenOrCloseDialog(DialogType.About, "About", false);
                StartCoroutine(DialogIE);
                break;
            case "AdsButton":
                if (AdsManager.instance.IsInitializedUnityAds())
                {
                    // The reward is given only when the callback reports true; the stored time
                    // then starts the one-minute cooldown checked by StatusOfVideoADS.
                    AdsManager.instance.ShowUnityAds((_result) =>
                        {
                            if (_result == true)
                            {
                                XP.AddXP(500);
                                WatchVideoAdsButton.SetActive(false);
                                RefreshXP();
                                PlayerPrefs.SetString("LastVideoWatchDate", DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss", CultureInfo.InvariantCulture));
                            }
                        });
                }
                break;
            case "AchivementButton":
                GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
                break;
            case "RankButton":
                // Reports the stored XP before opening the leaderboard; without sign-in it
                // authenticates first and does nothing if that fails.
                if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(XP.GetXP(), "LEADERBOARD_XP_ID", (s1) =>
                    {
                        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_XP_ID");
                    });
                }
                else
                {
                    Social.localUser.Authenticate((bool success) =>
                    {
                        if (success)
                        {
                            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(XP.GetXP(), "LEADERBOARD_XP_ID", (s1) =>
                              {
                                  GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_XP_ID");
                              });
                        }
                    });

                }
                break;
            case "Singleplayer":
                // Cleared before loading so GameManager spawns its own car.
                GameManager.isMultiplayer = false;
                Loading.SetActive(true);
                StartCoroutine(LoadScene_Async("Game"));
                break;
            case "Multiplayer":
                // Acts only inside the lobby and before any connection failure; otherwise the
                // press is ignored.
                if (!failLoadLobby)
                {
                    if (PhotonNetwork.insideLobby)
                    {
                        Loading.SetActive(true);
                        loading_active = true;
                        int realRoomCount = PhotonNetwork.countOfRooms;
                        if (realRoomCount > 0)
                        {
                            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
                            for (int i = 0; i < rooms.Length; i++)
                            {
                                // Joins the first listed room under 20 players; returning here
                                // skips both room creation and the timeout.
                                if (rooms[i].PlayerCount < 20)
                                {
                                    PhotonNetwork.JoinRoom(rooms[i].Name);
                                    return;
                                }
                            }
                        }
                        // When no room has space, the new name uses the room count plus one, e.g.
                        // two full rooms give "TruckRoom3" and no rooms give "TruckRoom1".
                        PhotonNetwork.CreateRoom("TruckRoom" + (realRoomCount + 1).ToString());
                        StartTimeOut = true;
                    }

                }
                break;
        }
    }

    IEnumerator LoadScene_Async(string _sceneName)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(_sceneName);
        ao.allowSceneActivation = true;
        yield return ao;
    }

    /// <summary>
    /// Opening shows the content and blocks clicks, slides the panel to x = 0, then fills the body,
    /// 0.15 s each. Closing empties the fill, hides the content, slides back to -1800 and only then
    /// lets clicks through.
    /// </summary>
    IEnumerator OpenOrCloseDialog(DialogType _type, string Title, bool isOpen)
    {
        float _duration = 0.15f;
        if (isOpen)
        {
            SetActiveDialog(_type, true);
            Dialogs_Title.text = Title;
            Dialogs_Obstacle.raycastTarget = true;
            Vector3 targetPos = new Vector3(0, Dialogs_Root.localPosition.y, Dialogs_Root.localPosition.z);
            yield return MoveOverSeconds(Dialogs_Root.transform, targetPos, _duration);
            yield return MoveOverSecondsImageFill(Dialogs_Body, 1, _duration);
        }
        else
        {
            yield return MoveOverSecondsImageFill(Dialogs_Body, 0, _duration);
            SetActiveDialog(_type, false);
            Vector3 targetPos = new Vector3(-1800, Dialogs_Root.localPosition.y, Dialogs_Root.localPosition.z);
            yield return MoveOverSeconds(Dialogs_Root.transform, targetPos, _duration);
            Dialogs_Obstacle.raycastTarget = false;
        }
        // Clearing the slot when done tells the buttons that nothing is running.
        DialogIE = null;
        yield break;
    }
    /// <summary>
    /// Whatever the call, the other dialog's content ends inactive.
    /// </summary>
    void SetActiveDialog(DialogType _type, bool _status)
    {
        if (_type == DialogType.About)
        {
            Dialogs_About.SetActive(_status);
            Dialogs_Exit.SetActive(false);
        }
        else if (_type == DialogType.Exit)
        {
            Dialogs_About.SetActive(false);
            Dialogs_Exit.SetActive(_status);
        }
    }
    /// <summary>
    /// t grows by deltaTime / duration, so 0.15 s at 60 fps takes about 9 frames; Vector3.Lerp
    /// clamps t, so an overshoot past 1 still lands exactly on the target.
    /// </summary>
    IEnumerator MoveOverSeconds(Transform _transform, Vector3 position, float timeToMove)
    {
        Vector3 currentPos = _transform.localPosition;
        float t = 0f;
        while (t < 1)
        {
            t += Time.deltaTime / timeToMove;
            _transform.localPosition = Vector3.Lerp(currentPos, position, t);
            yield return null;
        }
    }
    /// <summary>
    /// Same timing as MoveOverSeconds, applied to the image fill; Mathf.Lerp also clamps, so it
    /// ends exactly at the target.
    /// </summary>
    IEnumerator MoveOverSecondsImageFill(Image _image, float _target, float timeToMove)
    {
        float currentFill = _image.fillAmount;
        float t = 0f;
        while (t < 1)
        {
            t += Time.deltaTime / timeToMove;
            _image.fillAmount = Mathf.Lerp(currentFill, _target, t);
            yield return null;
        }
    }
    void RefreshXP()
    {
        // Shows the stored total, which is why it is called again after the ad reward.
        XPText.text = XP.GetXP() + " XP";
    }
}
