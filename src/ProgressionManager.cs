/// <summary>
/// Holds the player's progression: loaded from the save in persistent data (a new progression where
/// there is none) and written back on demand.
/// </summary>
public class ProgressionManager : InitialLoadable
{
    private const string SaveFileName = "PlayerProgression.json";

    private static ProgressionManager _instance = new ProgressionManager();

    private PlayerProgression _progression = new PlayerProgression();

    public static ProgressionManager Instance
    {
        get { return _instance; }
    }

    public PlayerProgression PlayerProgression
    {
        get { return _progression; }
    }

    public PlayerData PlayerData
    {
        get { return _progression.CompressedData; }
    }

    public override void LoadContent()
    {
        _progression = FileManager.Instance.GetJSONObject<PlayerProgression>(SaveFileName, content: false, mayBeMissing: true)
            ?? new PlayerProgression();
        _isLoaded = true;
        OnLoadingComplete();
    }

    /// <summary>
    /// Takes diamonds from the player, for the reason given (an offer id, or why they were asked).
    /// </summary>
    public void SpendDiamonds(long amount, string reason)
    {
        _progression.Gems -= amount;
    }

    public void SpendCoins(long amount, string reason)
    {
        _progression.Coins -= amount;
    }

    public void SaveProgressionToDisk(bool noBackup = false)
    {
        FileManager.Instance.SaveJSONObject(SaveFileName, _progression, noBackup);
    }
}
