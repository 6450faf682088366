// Stand-in for NGUI, the UI library: only what the game's scripts call.
using UnityEngine;

public class UIRoot : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
    public int width;
    public int height;
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public bool Execute()
    {
        if (callback != null) callback();
        return callback != null;
    }
}
