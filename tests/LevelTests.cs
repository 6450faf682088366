using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static OnlineLevelChallengeManager;

public class LevelTests : ChallengeTest
{
    /// <summary>
    /// The index follows the order in which items were parented to the panel.
    /// </summary>
    private Transform Item(int index)
    {
        return scene.panel.transform.GetChild(index);
    }

    [Fact]
    public void LevelIsBuiltAsItsRecordSays()
    {
        Start();

        Assert.Equal("Plank", Item(0).gameObject.name);
        Assert.Equal(new Vector3(0, -50, 0), Item(0).localPosition);
        // Quaternion and Vector3 have no equality of their own here, so Assert.Equal compares each
        // field exactly and the record must parse to these very floats.
        Assert.Equal(new Quaternion(0, 0, 0.26f, 0.97f), Item(0).localRotation);
        Assert.Equal(240, Item(0).GetComponent<UIWidget>().width);
        Assert.Equal(new Vector3(1, 2, 1), Item(1).localScale);
        Assert.Equal(new Vector3(0, -10, 0), Item(1).GetChild(1).localPosition);
        Assert.Equal(new Vector3(300, 120, 0), scene.goal.transform.localPosition);
        Assert.Equal(0.5f, scene.wind.windForce);
        Assert.Equal(new Quaternion(0, 0, 0.38f, 0.92f), scene.wind.windRotation);
        Assert.Equal(scene.wind.windForce, currentLvWindForce);
        Assert.Equal(new Vector3(-300, -100, 0), scene.placeholder.transform.localPosition);
        Assert.Equal(new[] { "Circle", "Square" }, selectedShapes.Select(s => s.shapeGO.name));
        Assert.False(scene.target.transform.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void DecimalsReadTheSameOnADeviceThatWritesCommas()
    {
        // de-DE writes commas for decimals, so these values hold only because the parsing uses the
        // invariant culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Start();
        Assert.Equal(0.5f, currentLvWindForce);
        Assert.Equal(4.5f, currentLvRatting);
    }

    [Fact]
    public void RecordsThatDoNotFitLogTheirErrorsAndTheRestLoads()
    {
        // server.levels is the live array that the server clones on each GET, so edits made before
        // Start are what the scene downloads.
        JsonNode level = server.levels[0];
        level["shapeshifter_shapes"] = "Hexagon,Square";
        level["items"].AsArray().Add(JsonNode.Parse("{\"prefab_name\":\"Rocket\",\"position\":\"0|0|0\",\"scale\":\"1|1|1\"}"));
        level["items"].AsArray().Add(JsonNode.Parse("{\"prefab_name\":\"Spring\",\"position\":\"0|0|0\",\"scale\":\"1|1|1\",\"rotation\":\"0|1\",\"size\":\"5.00|5.00\",\"local_position\":\"0|1|0\"}"));
        Start();

        string errors = log.ToString();
        Assert.Contains("Can't find prefab: Rocket", errors);
        Assert.Contains("local rotations but can't set it", errors);
        Assert.Contains("widget size but can't set it", errors);
        Assert.Contains("local positions but can't set it", errors);
        // Rocket has no prefab and is left out, while the faulty Spring still loads.
        Assert.Equal(new[] { "Plank", "Spring", "Spring" }, Enumerable.Range(0, 3).Select(i => Item(i).gameObject.name));
        Assert.Equal(new[] { "Square" }, selectedShapes.Select(s => s.shapeGO.name));

        // Skipping posts the skip, so the next GET leaves this level out and another one, built of
        // Blocks, loads.
        Do("menu", "skip");
        Assert.Equal(new[] { "Block", "Block" }, Enumerable.Range(0, scene.panel.transform.childCount).Select(i => Item(i).gameObject.name));
    }

    [Fact]
    public void PublicCallsPlaceCatalogueItemsAndClearTodaysCount()
    {
        Start();
        LevelItem plank = levelItemDict["Plank"];
        Vector3 pos = new Vector3(1, 2, 3);
        Quaternion rot = new Quaternion(0, 0, 1, 0);

        Assert.Equal(new[] { "Block", "Plank", "Spring" }, levelItemDict.Keys.OrderBy(k => k));
        Assert.Equal(OnlineLevelScene.SHAPES, levelShapeDict.Keys);
        Assert.Equal(Vector3.one, InstantiateLevelItem(plank).obj.transform.localScale);
        Assert.Equal(pos, InstantiateLevelItem(plank, pos).obj.transform.localPosition);
        Assert.Equal(rot, InstantiateLevelItem(plank, pos, rot).obj.transform.localRotation);
        // The fourth argument is the scale: pos ends up in localScale here.
        GameObject last = InstantiateLevelItem(plank, pos, rot, pos).obj;
        Assert.Equal(pos, last.transform.localScale);
        // No "(Clone)" suffix is expected, though the stub's Instantiate adds one.
        Assert.Equal("Plank", last.name);
        Assert.Same(scene.panel.transform, last.transform.parent);

        Do("goal");
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("DailyOnlineGameKey"));
        DeleteDailyOnlineLevelGameCountKey();
        Assert.Equal(string.Empty, PlayerPrefs.GetString("DailyOnlineGameKey"));
    }
}
