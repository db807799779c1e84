/// <summary>
/// The game's balancing values (GameConfig.json under StreamingAssets).
/// </summary>
public class GameConfig
{
    /// <summary>
    /// Most monster box slots a player may buy in all.
    /// </summary>
    public int MaxPurchasableSlots;

    /// <summary>
    /// Rewarded videos a player may watch a day.
    /// </summary>
    public int VideoCap;

    /// <summary>
    /// Monster box slots every player has before buying any.
    /// </summary>
    public int InitialMonsterSlots;

    /// <summary>
    /// VIP points needed for each VIP level from level 1 up, in rising order.
    /// </summary>
    public long[] VIPLevelPoints = new long[0];

    /// <summary>
    /// Friends a player may add by code in one day.
    /// </summary>
    public int MaxAddFriendByDay;

    /// <summary>
    /// Removed friends remembered (so they give no gift again when added back).
    /// </summary>
    public int MaxRemovedFriendInHistoric;

    /// <summary>
    /// FriendCoins a player gets for playing with a friend.
    /// </summary>
    public long UseFriendSelfCoinBonus;
}
