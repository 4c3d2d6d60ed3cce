using GameAnalyticsSDK;

/// <summary>
/// Sends the screens' events to GameAnalytics as design events.
/// </summary>
public static class Analytics
{
    public static void SendGA(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendGA(string eventName, float value)
    {
        GameAnalytics.NewDesignEvent(eventName, value);
    }
}
