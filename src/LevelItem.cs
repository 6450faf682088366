/*
 * Wraps one catalogue prefab; its name is the prefab's name, and Instantiate copies the prefab
 * under the given parent.
 */
using UnityEngine;

public class LevelItem
{
    public GameObject prefab { get; private set; }

    public string prefabName
    {
        get
        {
            return prefab.name;
        }
    }

    public LevelItem(GameObject prefab)
    {
        this.prefab = prefab;
    }

    public GameObject Instantiate(GameObject parent)
    {
        return GameObject.Instantiate(prefab, parent.transform);
    }
}
