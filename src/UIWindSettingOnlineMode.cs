using System.Collections;
using UnityEngine;

///<summary>
/// The wind panel: it shows the wind of the level that is played.
///</summary>
public class UIWindSettingOnlineMode : MonoBehaviour
{
    private static UIWindSettingOnlineMode instance;

    public float windForce { get; private set; }
    public Quaternion windRotation { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public static IEnumerator SetWindForceStatic(float force)
    {
        while (!instance)
        {
            yield return null;
        }

        instance.windForce = force;
    }

    public static IEnumerator SetRotation(Quaternion rotation)
    {
        while (!instance)
        {
            yield return null;
        }

        instance.windRotation = rotation;
    }
}
