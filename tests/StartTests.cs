/*
 * Checks how the challenge scene starts: a new player is registered and the top-rated level loads,
 * a server that cannot be reached gives a message, and a stored id the server doesn't know is
 * replaced.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static OnlineLevelChallengeManager;

public class StartTests : ChallengeTest
{
    [Fact]
    public void NewPlayerIsRegisteredAndTheBestRatedLevelIsPlayed()
    {
        Start();

        Assert.Equal(3, MyInfo.myId);
        Assert.Contains("GET /levels?player_id=3&is_paid=0&version=1&sort=rating", server.requests);
        Assert.Equal(11, currentLvGlobalID);
        Assert.Equal("Windy Hill", currentLvName);
        Assert.Equal("alice", currentLvAuthor);
        Assert.Equal(4.5f, currentLvRatting);
        Assert.Equal(12, currentLvRattingCount);
        Assert.Equal(3, minimumTaps);
        Assert.True(GamePlayPhysics.instance.isTransformable);
    }

    [Fact]
    public void NoConnectionShowsTheMessageAfterTheMaskAndOkLoadsTheMainMenu()
    {
        // Disposing the server right after creating it gives an address where no one answers.
        GameServer gone = new GameServer(System.IO.Path.Combine(System.AppContext.BaseDirectory, "levels.json"));
        gone.Dispose();
        Start(gone.address);

        // The waiting mask is already gone when the message appears, and no level pieces were put
        // in the panel.
        Assert.False(UIWaitingMask.isActivated);
        Assert.Equal("Internet connection is required to play online levels.", scene.messageBox.message);
        Assert.Equal(0, scene.panel.transform.childCount);
        Do("ok");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReturningPlayerUnknownToTheServerIsRegisteredAnew()
    {
        // The stored id 99 is looked up, the server doesn't know it, a new id 3 is registered, and
        // the count goes to 2.
        PlayerPrefs.SetInt("prefs_MyID", 99);
        PlayerPrefs.SetInt("prefs_ServerManagerCount", 1);
        Start();

        Assert.Equal(2, ServerManager.count);
        Assert.Contains("GET /players/99", server.requests);
        Assert.Equal(3, MyInfo.myId);
    }
}
