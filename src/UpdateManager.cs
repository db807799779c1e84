/// <summary>
/// Reads the settings registry that the game ships.
/// </summary>
public class UpdateManager
{
    private const string RegistryFileName = "ConfigRegistry.json";

    private static UpdateManager _instance = new UpdateManager();

    public static UpdateManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The server's time, taken when the server finds the device clock wrong.
    /// </summary>
    public static System.DateTime serverTime = System.DateTime.MinValue;

    /// <summary>
    /// True from a time cheat found until the update that follows it.
    /// </summary>
    public bool TimeCheatIdentified { get; private set; }

    /// <param name="unusedFlag">Both callers pass false; nothing here depends on it.</param>
    public void IdentifyTimeCheat(bool unusedFlag)
    {
        TimeCheatIdentified = true;
    }

    /// <summary>
    /// Called when the time cheat popup closes: the game goes on with the server's time.
    /// </summary>
    public void CallUpdateAfterTimeCheat(object sender)
    {
        TimeCheatIdentified = false;
    }

    /// <summary>
    /// The registry read through FileManager (a copy in persistent data wins); null when none is found.
    /// </summary>
    public static ConfigRegistry GetLocalRegistry()
    {
        return FileManager.Instance.GetJSONObject<ConfigRegistry>(RegistryFileName, content: false);
    }
}
