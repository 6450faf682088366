// Stand-in for the GameAnalytics SDK: it takes design events and logs them instead of sending them.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics design event " + eventName + ": " + eventValue);
        }
    }
}
