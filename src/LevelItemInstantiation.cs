/*
 * Applies a level's text-encoded values to one placed item: its rotation, its widget size and its
 * child positions. Each setter parses through StringHelper and returns false without changing
 * anything when the text is malformed.
 */
using System.Linq;
using UnityEngine;

public class LevelItemInstantiation
{
    public string prefabName { get; private set; }
    public GameObject obj { get; private set; }

    public LevelItemInstantiation(string prefabName, GameObject obj)
    {
        this.prefabName = prefabName;
        this.obj = obj;
    }

    //"x|y|z|w"
    public bool SetLocalRot(string rotation)
    {
        float[] values = StringHelper.GetFloatArrayBy(rotation, 4);

        if (values == null)
        {
            return false;
        }

        obj.transform.localRotation = new Quaternion(values[0], values[1], values[2], values[3]);
        return true;
    }

    //"width|height" of the item's widget
    public bool SetSize(string size)
    {
        float[] values = StringHelper.GetFloatArrayBy(size, 2);
        UIWidget widget = obj.GetComponent<UIWidget>();

        if (values == null || widget == null)
        {
            return false;
        }

        // The values are rounded to the nearest int with Math.Round, which rounds halves to even,
        // so 10.5 gives 10 and 11.5 gives 12.
        widget.width = (int)System.Math.Round(values[0]);
        widget.height = (int)System.Math.Round(values[1]);
        return true;
    }

    //"x|y|z,x|y|z,..." one position for each child, in order
    public bool SetLocalPositiones(string positions)
    {
        string[] positionStrings = StringHelper.GetStringArrayBy(positions, ",");

        // The counts must match exactly; for example, two positions for an item with three
        // children fail.
        if (positionStrings == null || positionStrings.Length != obj.transform.childCount)
        {
            return false;
        }

        float[][] values = positionStrings.Select(position => StringHelper.GetFloatArrayBy(position, 3)).ToArray();

        // Every position is parsed before any is applied, so one bad entry leaves all children
        // where they were.
        if (values.Contains(null))
        {
            return false;
        }

        for (int i = 0; i < values.Length; i++)
        {
            obj.transform.GetChild(i).localPosition = new Vector3(values[i][0], values[i][1], values[i][2]);
        }

        return true;
    }
}
