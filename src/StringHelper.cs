using System;
using System.Globalization;
using UnityEngine;

public static class StringHelper
{
    //null for empty text.
    public static string[] GetStringArrayBy(string text, string separator)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        return text.Split(new string[] { separator }, StringSplitOptions.None);
    }

    //"a|b|c...": null unless the text holds exactly count numbers.
    public static float[] GetFloatArrayBy(string text, int count)
    {
        string[] valueStrings = GetStringArrayBy(text, "|");

        if (valueStrings == null || valueStrings.Length != count)
        {
            return null;
        }

        float[] values = new float[count];

        for (int i = 0; i < count; i++)
        {
            if (float.TryParse(valueStrings[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]) == false)
            {
                return null;
            }
        }

        return values;
    }

    //"x|y|z", zero for empty text.
    public static Vector3 BuildVector3(string text)
    {
        float[] values = GetFloatArrayBy(text, 3);

        return values == null ? Vector3.zero : new Vector3(values[0], values[1], values[2]);
    }

    //"x|y|z|w", identity for empty text.
    public static Quaternion BuildQuaternion(string text)
    {
        float[] values = GetFloatArrayBy(text, 4);

        return values == null ? Quaternion.identity : new Quaternion(values[0], values[1], values[2], values[3]);
    }

    //a date as the server sends it, trimmed of quotes and white space.
    public static string CleanString(string text)
    {
        return text.Trim().Trim('"').Trim();
    }
}
