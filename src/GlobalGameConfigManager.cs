/// <summary>
/// Gives the game config shipped with the game.
/// </summary>
public class GlobalGameConfigManager
{
    private const string ConfigFileName = "GameConfig.json";

    private static GlobalGameConfigManager _instance = new GlobalGameConfigManager();

    public static GlobalGameConfigManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The config read through FileManager (a copy in persistent data wins).
    /// </summary>
    public GameConfig GameConfig
    {
        get { return FileManager.Instance.GetJSONObject<GameConfig>(ConfigFileName, content: false); }
    }
}
