/*
 * Menu-scene tests that start the app with given stored prefs, press menu buttons or call the menu
 * manager directly, and check shown text, dialog placement, PlayerPrefs, Photon lobby and room
 * state, and engine log lines. Services are steered through static fields: the download server is
 * stopped and restarted, and the video result and sign-in acceptance are set before clicking.
 * Rooms are added with the room command or PhotonNetwork.AddRoom. The cases cover start-up, the
 * download event, the About and Exit dialogs, rewarded video, achievements, the leaderboard, and
 * single and multiplayer entry.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void MenuStartShowsXPJoinsLobbyUnlocksAchievementsAndCountsTheDownloadOnce()
    {
        // Clearing the counter makes the later count of 1 come from this test alone.
        AppSystem.downloads.Clear();
        Menu("XP\t1200");
        Assert.Equal("1200 XP", TextOf("XPText"));
        Assert.False(Shown("Dialogs_About") || Shown("Dialogs_Exit") || Shown("Loading"));
        Assert.Equal(-1800, Find("Dialogs_Root").transform.localPosition.x);
        Assert.True(PhotonNetwork.insideLobby);
        // A product of log counts is 1 only when every factor is 1, so each unlock is logged
        // exactly once; 1200 XP passes 100, 500 and 1000 but not 5000.
        Assert.Equal(1, Logged("XP_100_ID unlocked") * Logged("XP_500_ID unlocked") * Logged("XP_1000_ID unlocked"));
        Assert.Equal(0, Logged("XP_5000_ID"));
        Assert.True(Shown("AdsButton"));
        Assert.Equal(1, Logged("banner shown") * Logged("Unity Ads: ready") * Logged("push ready"));
        // A second menu start must not send the download again, so the count stays 1.
        Engine.Play("Menu");
        Engine.Run(0.5f);
        Assert.Equal(1, AppSystem.downloads["com.example.truckdriving"]);
    }

    [Fact]
    public void DownloadEventIsSentAgainAtTheNextStartUntilItSucceeds()
    {
        // With the server stopped the download event fails and its flag stays 0; a new server on
        // the same port lets the next start send it and set the flag.
        server.Stop();
        Menu();
        Assert.Equal(0, PlayerPrefs.GetInt("SendedDownloadEvent"));
        server = AppSystem.Start(port);
        Engine.Play("Menu");
        Engine.Run(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("SendedDownloadEvent"));
    }

    [Fact]
    public void AboutSlidesInBlocksClicksBehindAndSlidesOut()
    {
        Menu();
        Do("click AboutButton", "wait 0.5");
        Assert.Equal("About", TextOf("Dialogs_Title"));
        Assert.Equal(1, ImageOf("Dialogs_Body").fillAmount);
        Assert.Equal(0, Find("Dialogs_Root").transform.localPosition.x);
        // While the dialog is open, or still sliding out 0.1 s after Back, clicks on Singleplayer
        // are blocked and the scene stays Menu.
        Do("click Singleplayer", "click AboutBack", "wait 0.1", "click Singleplayer");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Do("wait 0.5");
        Assert.Equal(0, ImageOf("Dialogs_Body").fillAmount);
        Assert.Equal(-1800, Find("Dialogs_Root").transform.localPosition.x);
        Assert.False(Shown("Dialogs_About"));
        Do("click Singleplayer");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DialogsLeaveOnlyTheRightPanelShownAndTheBlockerOffWhenClosed()
    {
        Menu();
        Do("click AboutButton", "wait 0.1");
        // Exit is opened through the manager while About is still showing, and afterwards only the
        // Exit panel may be shown.
        MenuManager.instance.OnButtonPress("ExitButton");
        Do("wait 0.5");
        Assert.Equal("Exit", TextOf("Dialogs_Title"));
        Assert.True(Shown("Dialogs_Exit") && !Shown("Dialogs_About"));
        Do("click Exit_No", "wait 0.5");
        Assert.False(Shown("Dialogs_Exit") || Shown("Dialogs_About"));
        Assert.False(ImageOf("Dialogs_Obstacle").raycastTarget);
    }

    [Fact]
    public void ExitYesQuits()
    {
        Menu();
        Do("click ExitButton", "wait 0.5", "click Exit_Yes");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void FinishedVideoAdds500XPAndHidesTheButtonForAMinute()
    {
        Menu();
        Do("click AdsButton", "wait 1");
        Assert.Equal("500 XP", TextOf("XPText"));
        Assert.Equal(500, XP.GetXP());
        Assert.False(Shown("AdsButton"));
        // A watch time stored 61 seconds ago is past the one-minute wait, so a fresh start shows
        // the button again.
        Menu("LastVideoWatchDate\t" + DateTime.Now.AddSeconds(-61).ToString("dd.MM.yyyy HH.mm.ss"));
        Assert.True(Shown("AdsButton"));
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void UnfinishedVideoGivesNothing(ShowResult result)
    {
        Menu();
        Advertisement.state.result = result;
        Do("click AdsButton", "wait 1");
        Assert.Equal("0 XP", TextOf("XPText"));
        Assert.True(Shown("AdsButton"));
    }

    [Fact]
    public void AchievementsShown()
    {
        Menu();
        Do("click AchivementButton");
        Assert.Equal(1, Logged("achievements shown"));
    }

    [Fact]
    public void RankReportsXPAndShowsTheBoard()
    {
        Menu("XP\t42");
        Do("click RankButton");
        Assert.Equal(1, Logged("42 reported to LEADERBOARD_XP_ID") * Logged("leaderboard LEADERBOARD_XP_ID shown, best 42"));
    }

    [Fact]
    public void RankSignsInFirstAndGoesOnOnlyOnSuccess()
    {
        Engine.Play("Menu");
        // With sign-in refused nothing is reported; once it is accepted, the same button reports
        // and shows the board.
        PlayGamesPlatform.Instance.acceptSignIn = false;
        Do("wait 0.5", "click RankButton");
        Assert.Equal(0, Logged("reported"));
        PlayGamesPlatform.Instance.acceptSignIn = true;
        Do("click RankButton");
        Assert.Equal(1, Logged("reported to LEADERBOARD_XP_ID") * Logged("leaderboard LEADERBOARD_XP_ID shown"));
    }

    [Fact]
    public void SingleplayerShowsLoadingAndLoadsGameOffline()
    {
        Menu();
        // The flag is set first so the test can show Singleplayer clears it; Release without a
        // wait lets Loading be seen before the scene changes.
        GameManager.isMultiplayer = true;
        Engine.Release(Find("Singleplayer"));
        Assert.True(Shown("Loading"));
        Do("wait 0.1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.False(GameManager.isMultiplayer);
    }

    [Fact]
    public void MultiplayerCreatesTheNextRoomWhenAllAreFullAndTakesTheNamedCarIntoGame()
    {
        Menu();
        // The only listed room is full at 20, so TruckRoom2 is created and joined with one player,
        // and the car named after the device identifier is owned locally.
        Do("room TruckRoom1 20", "click Multiplayer", "wait 0.5");
        Assert.Equal(1, Logged("joined TruckRoom2 (1 players)"));
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(Find(SystemInfo.deviceUniqueIdentifier).GetComponent<PhotonView>().isMine);
    }

    [Fact]
    public void MultiplayerCreatesTheNextRoomWhenTheServerCountsAnUnlistedRoom()
    {
        Menu();
        // Adds a room that is counted but not listed, so its name is skipped and TruckRoom2 is
        // created.
        PhotonNetwork.AddRoom("TruckRoom1", 3, false);
        Do("click Multiplayer", "wait 0.5");
        Assert.Equal(1, Logged("joined TruckRoom2 (1 players)"));
    }

    [Fact]
    public void MultiplayerJoinsTheFirstRoomWithRoom()
    {
        Menu();
        // The full room is passed over and the first room with space, TruckRoom7, is joined,
        // making 4 players there.
        Do("room Full 20", "room TruckRoom7 3", "room TruckRoom8 1", "click Multiplayer");
        Assert.Equal(1, Logged("joined TruckRoom7 (4 players)"));
    }

    [Fact]
    public void TakenRoomNameTimesOutDisconnectsAndBlocksOnlinePlay()
    {
        Menu();
        // Loading still shows at 9.9 s and is gone by 10.1 s, bracketing a ten-second timeout that
        // also disconnects; afterwards even a room with space is not joined.
        Do("room TruckRoom2 20", "click Multiplayer", "wait 9.9");
        Assert.True(Shown("Loading"));
        Do("wait 0.2");
        Assert.False(Shown("Loading") || PhotonNetwork.connected);
        Do("room TruckRoom9 1", "click Multiplayer", "wait 1");
        Assert.False(Shown("Loading") || PhotonNetwork.inRoom);
    }

    [Fact]
    public void JoinFailureHidesLoadingButKeepsOnlinePlay()
    {
        Menu();
        Do("room TruckRoom2 20", "click Multiplayer");
        // A failed join hides Loading at once, and 11 s later the connection remains, so the later
        // join succeeds.
        PhotonNetwork.JoinRoom("Gone");
        Assert.False(Shown("Loading"));
        Do("wait 11");
        Assert.True(PhotonNetwork.connected);
        Do("room TruckRoom5 1", "click Multiplayer");
        Assert.True(PhotonNetwork.inRoom);
    }
}
