/*
 * Sends online-level design events to GameAnalytics; each event id carries the level's counts and
 * the rating is the event value, so minClicks 3 gives OnlineLevel:Play:MinClicks3.
 */
using GameAnalyticsSDK;

public static class GameAnalyticsManager
{
    public static void PlayOnlineLevel(float rating, int minClicks)
    {
        GameAnalytics.NewDesignEvent("OnlineLevel:Play:MinClicks" + minClicks, rating);
    }

    public static void SkipOnlineLevel(float rating, int ratingCount, int minClicks)
    {
        GameAnalytics.NewDesignEvent("OnlineLevel:Skip:RatingCount" + ratingCount + ":MinClicks" + minClicks, rating);
    }

    public static void ReplayLastOnlineLevel(float rating, int ratingCount, int minClicks)
    {
        GameAnalytics.NewDesignEvent("OnlineLevel:ReplayLast:RatingCount" + ratingCount + ":MinClicks" + minClicks, rating);
    }
}
