using UnityEngine;

/// <summary>
/// Helpers shared by the game's scripts.
/// </summary>
public static class Utils
{
    public delegate void CallbackHandler(object sender);

    /// <summary>
    /// URL prefix of the persistent data folder, for WWW.
    /// </summary>
    public static string PersistentDataUrl
    {
        get { return "file://" + Application.persistentDataPath; }
    }

    /// <summary>
    /// URL prefix of the streaming assets folder, for WWW.
    /// </summary>
    public static string StreamingAssetsUrl
    {
        get { return "file://" + Application.streamingAssetsPath; }
    }
}
