using UnityEngine;

/// <summary>
/// Tracks game events. There is no analytics service here: events are logged.
/// </summary>
public class AnalyticsManager
{
    private static AnalyticsManager _instance = new AnalyticsManager();

    public static AnalyticsManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A resource flow: an amount of an item credited, for a reason.
    /// </summary>
    public void TrackResource(TransactionType type, string item, long amount, string reason, string itemId)
    {
        Debug.Log("Analytics: " + type + " " + amount + " " + item + " (" + itemId + ") for " + reason);
    }

    /// <summary>
    /// keyValues holds key/value pairs: key1, value1, key2, value2...
    /// </summary>
    public void TrackDesign(string eventName, params string[] keyValues)
    {
        Debug.Log("Analytics: " + eventName + " " + string.Join(",", keyValues));
    }
}
