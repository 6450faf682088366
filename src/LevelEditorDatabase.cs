using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LevelEditorDatabase
{
    //version of the item catalogue that the levels are made with.
    public static int databaseVersion = 1;

    private static string LEVEL_ITEMS_PATH = "LevelItems";

    public static Dictionary<string, LevelItem> GetLevelItemDict()
    {
        return Resources.LoadAll<GameObject>(LEVEL_ITEMS_PATH).ToDictionary(prefab => prefab.name, prefab => new LevelItem(prefab));
    }
}
