/// <summary>
/// The player's save data (PlayerProgression.CompressedData), saved as JSON.
/// </summary>
public class PlayerData
{
    /// <summary>
    /// Experience points in all; PlayerProgression.XpLevel is the level they give.
    /// </summary>
    public SecureValue<long> Xp;

    public ChallengesModel Challenges = new ChallengesModel();

    /// <summary>
    /// Special items owned (gold keys among them), by item id.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, long> SpecialItems = new System.Collections.Generic.Dictionary<string, long>();

    public long GetSpecialItemCount(string itemId)
    {
        long count;
        return SpecialItems.TryGetValue(itemId, out count) ? count : 0;
    }

    public System.Collections.Generic.List<PlayerMonster> MonstersInventory = new System.Collections.Generic.List<PlayerMonster>();

    public SecureValue<long> PurchasedMonsterSlot;

    /// <summary>
    /// Monster box slots in all: the initial ones of the game config and the purchased ones.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public long TotalMonsterSlot
    {
        get { return GlobalGameConfigManager.Instance.GameConfig.InitialMonsterSlots + PurchasedMonsterSlot; }
    }

    public SecureValue<long> VIPPoints;

    /// <summary>
    /// VIP levels whose points (GameConfig.VIPLevelPoints) the player's VIP points reach.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int CurrentVIPLevel
    {
        get { return System.Array.FindAll(GlobalGameConfigManager.Instance.GameConfig.VIPLevelPoints, points => VIPPoints >= points).Length; }
    }

    /// <summary>
    /// Day of the last rewarded video, "dd/MM/yyyy", and videos seen that day.
    /// </summary>
    public string VideoLastDate;

    public SecureValue<int> VideoSeen;

    public System.Collections.Generic.List<Ally> Friends = new System.Collections.Generic.List<Ally>();

    /// <summary>
    /// Players invited who have not answered yet.
    /// </summary>
    public System.Collections.Generic.List<Ally> PendingInvites = new System.Collections.Generic.List<Ally>();

    /// <summary>
    /// Ids of removed friends, oldest first.
    /// </summary>
    public System.Collections.Generic.List<string> FriendHistoric = new System.Collections.Generic.List<string>();

    public int FriendsMax = 20;

    public System.DateTime LastAddedFriendByCodeDate;

    public SecureValue<int> NumberFriendAddedByCodeToday;

    public int LastEnlistNumberSeen;

    public OutboxModel Outbox = new OutboxModel();

    public InboxModel ReceivedInbox = new InboxModel();

    /// <summary>
    /// GIDs of the global messages already received.
    /// </summary>
    public System.Collections.Generic.List<int> RedeemedGlobalMsgs = new System.Collections.Generic.List<int>();

    public int EnlistRewardLevel;

    /// <summary>
    /// Ids of the players who joined through this player.
    /// </summary>
    public System.Collections.Generic.List<string> EnlistedPlayers = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Records a player who joined through this player; false when already recorded.
    /// </summary>
    public bool EnlistPlayer(Ally ally)
    {
        if (EnlistedPlayers.Contains(ally.objectId))
            return false;
        EnlistedPlayers.Add(ally.objectId);
        return true;
    }

    /// <summary>
    /// Gives the player the gift's items and VIP points (so CurrentVIPLevel is up to date on return);
    /// saves the progression when save is true.
    /// </summary>
    public void RedeemPromotionalGift(PromotionalGiftModel model, bool save)
    {
        OfferManager.Instance.CreditOffer(model.gift, save);
    }
}
