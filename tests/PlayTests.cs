/*
 * Drives the online level challenge scene through the ChallengeTest base class. Each test calls
 * Start, sends input by name with Do or scene.Input, and moves time forward with Host.Frame or
 * Host.Run. It then checks the statics imported from OnlineLevelChallengeManager, the PlayerPrefs
 * keys, the scene objects, and what the test server recorded. The cases cover tap counting, the
 * pass sequence, rating and skip posts, replaying the last level, the menu, queue refill, the
 * end-of-levels and daily-limit messages, and the reset of static state.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static OnlineLevelChallengeManager;

public class PlayTests : ChallengeTest
{
    /// <summary>
    /// Builds the expected DailyOnlineGameKey value: today's midnight as DateTime.ToBinary, a bar,
    /// then the number of levels played today, so Today(1) is the value after one pass.
    /// </summary>
    private static string Today(int count)
    {
        return DateTime.Now.Date.ToBinary() + "|" + count;
    }

    [Fact]
    public void TapsCountOnlyWhileTheTargetIsTransformable()
    {
        Start();
        Do("tap", "tap");
        Assert.Equal(2, tapCount);
        // While the menu is open, a tap leaves the count at 2.
        Do("menu", "tap");
        Assert.Equal(2, tapCount);
        // After the goal the count starts again from zero, so only the last tap counts and the
        // result is 1.
        Do("close", "tap", "goal", "tap");
        Assert.Equal(1, tapCount);
    }

    [Fact]
    public void PassShowsTheGlowThenTheRatingPanelAndCountsTheLevel()
    {
        Start();
        // Input plus a single frame lets the test see the state right after the pass, before any
        // timed step runs.
        scene.Input("goal");
        Host.Frame();
        Assert.True(scene.glow.activeSelf);
        Assert.False(scene.rating.gameObject.activeSelf);
        // Once passed, level 11 leaves levelDataIDs, and both the daily counter and the pass total
        // move to 1.
        Assert.DoesNotContain(11, levelDataIDs);
        Assert.Equal(Today(1), PlayerPrefs.GetString("DailyOnlineGameKey"));
        Assert.Equal(1, PlayerPrefs.GetInt("PassOnlineLevelSumKey"));
        Assert.Contains("OnlineLevel:Play:MinClicks3: 4.5", log.ToString());

        // After 0.5 s the glow has given way to the rating panel, and 1.5 s later the target is
        // hidden.
        Host.Run(0.5f);
        Assert.False(scene.glow.activeSelf);
        Assert.True(scene.rating.gameObject.activeSelf);
        Host.Run(1.5f);
        Assert.False(scene.target.activeSelf);
    }

    [Fact]
    public void RatingPostsHistoryAndTheNextLevelLoadsOncePlayHasQuit()
    {
        Start();
        Do("tap");
        scene.Input("goal");
        Host.Run(1);
        scene.Input("rate 4");
        Host.Frame();
        // The single tap before the goal appears as num_clicks "1", and all fields are posted as
        // strings.
        Assert.Equal("{\"player_id\":\"3\",\"level_id\":\"11\",\"rating\":\"4\",\"num_clicks\":\"1\"}", server.history.Single().ToJsonString());
        Assert.False(scene.rating.gameObject.activeSelf);
        // Level 11 stays current after rating and is replaced by 12 only once the further 1.1 s
        // has run.
        Assert.Equal(11, currentLvGlobalID);
        Host.Run(1.1f);
        Assert.Equal(12, currentLvGlobalID);
    }

    [Fact]
    public void SkipPostsTheSkipAndLoadsTheNextLevel()
    {
        Start();
        Do("menu", "skip");
        Assert.Equal("{\"player_id\":\"3\",\"level_id\":\"11\"}", server.skips.Single().ToJsonString());
        Assert.Contains("OnlineLevel:Skip:RatingCount12:MinClicks3: 4.5", log.ToString());
        Assert.Equal(12, currentLvGlobalID);
    }

    [Fact]
    public void PlayLastReplaysThePassedLevelWithoutRatingThenTheQueueGoesOn()
    {
        Start();
        // Plank, the first child of the panel, is the piece the replayed level 11 places there.
        Do("goal", "rate 5", "menu", "last");
        Assert.Equal(11, currentLvGlobalID);
        Assert.Equal("Windy Hill", currentLvName);
        Assert.Equal("Plank", scene.panel.transform.GetChild(0).gameObject.name);

        scene.Input("goal");
        Host.Run(1);
        // A replayed pass shows no rating panel and posts no history, so the server still holds
        // one entry.
        Assert.False(scene.rating.gameObject.activeSelf);
        Host.Run(2);
        Assert.Equal(12, currentLvGlobalID);
        Assert.Single(server.history);
    }

    [Fact]
    public void MenuStopsPlayAndClosingStartsTheLevelAgain()
    {
        Start();
        Assert.Same(scene.menu, UIMenuForOnlineLevel.instance);
        Do("tap", "menu");
        Assert.True(scene.menu.gameObject.activeSelf);
        Assert.False(GamePlayPhysics.instance.isTransformable);

        // The target is moved away so that closing the menu can be seen putting it back on the
        // placeholder.
        scene.target.transform.localPosition = Vector3.one;
        Do("close");
        Assert.False(scene.menu.gameObject.activeSelf);
        Assert.True(GamePlayPhysics.instance.isTransformable);
        Assert.Equal(0, tapCount);
        Assert.Equal(scene.placeholder.transform.localPosition, scene.target.transform.localPosition);
    }

    [Fact]
    public void InfoShowsAndHidesTheInfoObjects()
    {
        Start();
        Do("menu", "info");
        Assert.True(scene.menu.infoObjsGO.activeSelf);
        Do("hideinfo");
        Assert.False(scene.menu.infoObjsGO.activeSelf);
    }

    [Fact]
    public void RefillAsksForMoreLevelsUntilAnAnswerHasFewerThanTen()
    {
        // Copies of the level at index 3 get ids 21 to 27 and ratings 2.9 down to 2.3, so id 21
        // gets "2.9".
        for (int id = 21; id <= 27; id++)
        {
            JsonNode copy = server.levels[3].DeepClone();
            copy["id"] = id;
            copy["rating"] = JsonNode.Parse("2." + (30 - id)); // below the shipped levels
            server.levels.Add(copy);
        }
        Start();
        Assert.Equal(10, levelDataDict.Count);

        for (int i = 0; i < 7; i++) Do("menu", "skip");
        // Seven skips use up the first ten entries and cause one more level request, which brings
        // in id 27.
        Assert.Equal(2, server.requests.Count(r => r.StartsWith("GET /levels")));
        Assert.Contains(27, levelDataIDs);

        JsonNode late = server.levels[3].DeepClone();
        late["id"] = 28;
        server.levels.Add(late);
        // Level 28 is added after the short second answer, and the test expects no third request.
        Do("menu", "skip");
        Assert.Equal(2, server.requests.Count(r => r.StartsWith("GET /levels")));
    }

    [Fact]
    public void ClearingAllLevelsShowsTheMessageAndOkLoadsTheMainMenu()
    {
        while (server.levels.Count > 1) server.levels.RemoveAt(1);
        Start();
        Do("goal", "rate 3");
        Assert.Equal("Awesome! You have cleared all online levels, why don't you make some of your own in Level Editor?", scene.messageBox.message);
        Do("ok");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LiteVersionStopsBeforeTheSixthLevelOfTheDay()
    {
        // Four plays are stored, so this pass makes five and the limit message replaces loading
        // level 12.
        PlayerPrefs.SetString("DailyOnlineGameKey", Today(4));
        Start();
        Do("goal", "rate 3");
        Assert.Equal(11, currentLvGlobalID);
        Assert.Equal("Only 5 online levels can be played per day in the Lite version.", scene.messageBox.message);
        Do("ok");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LimitStartsAgainOnANewDay()
    {
        // Yesterday's key with five plays is replaced by today's with zero, and level 11 loads.
        PlayerPrefs.SetString("DailyOnlineGameKey", DateTime.Now.Date.AddDays(-1).ToBinary() + "|5");
        Start();
        Assert.Equal(11, currentLvGlobalID);
        Assert.Equal(Today(0), PlayerPrefs.GetString("DailyOnlineGameKey"));
    }

    [Fact]
    public void LeavingTheSceneResetsTheStaticStateAndTheNextVisitStartsClean()
    {
        Start();
        Do("tap");
        scene.Input("goal");
        Host.Run(1);
        scene.Input("rate 4");
        SceneManager.LoadScene("MainMenu");
        // Loading MainMenu clears the level dictionary, the current id and the tap count.
        Assert.Empty(levelDataDict);
        Assert.Equal(0, currentLvGlobalID);
        Assert.Equal(0, tapCount);

        // Without a stored id the player is registered again, and the test expects no level
        // request with player_id=0.
        PlayerPrefs.DeleteKey("prefs_MyID");
        Start();
        Assert.Equal(11, currentLvGlobalID);
        Assert.Equal(4, levelDataDict.Count);
        Assert.DoesNotContain(server.requests, r => r.Contains("player_id=0"));
        Do("goal", "rate 3");
        Assert.Equal(12, currentLvGlobalID);
    }
}
