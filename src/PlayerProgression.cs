/// <summary>
/// The player's progression record, saved as JSON.
/// </summary>
public class PlayerProgression
{
    public TutorialStep TutorialState = TutorialStep.Intro;

    public PlayerData CompressedData = new PlayerData();

    /// <summary>
    /// Diamonds and gold owned.
    /// </summary>
    public SecureValue<long> Gems;

    public SecureValue<long> Coins;

    /// <summary>
    /// The player's id on the game server, made with a new progression.
    /// </summary>
    public string playerId = System.Guid.NewGuid().ToString("N");

    public string nickName = "player";

    /// <summary>
    /// XP needed for the next level grows by this much at each level: level L is reached at
    /// XpStep * L * (L - 1) / 2 XP in all (100, 300, 600...).
    /// </summary>
    public const int XpStep = 100;

    public SecureValue<int> XpLevel = 1;

    /// <summary>
    /// Adds the XP and raises the level as far as the total reaches; true when a level was gained.
    /// </summary>
    public bool AddXp(int amount)
    {
        int level = XpLevel;
        CompressedData.Xp += amount;
        while (CompressedData.Xp >= (long)XpStep * (XpLevel + 1) * XpLevel / 2)
            XpLevel += 1;
        return XpLevel > level;
    }
}
