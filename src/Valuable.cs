/// <summary>
/// An amount of something the player can own: an item of an offer or a gift.
/// </summary>
public class Valuable
{
    public ValuableType ItemType;

    /// <summary>
    /// Names the item among special items (and monsters); empty for currencies.
    /// </summary>
    public string ItemId;

    public SecureValue<long> Amount;

    public Valuable(ValuableType itemType, long amount, string itemId = null)
    {
        ItemType = itemType;
        Amount = amount;
        ItemId = itemId;
    }

    /// <summary>
    /// The item's name for analytics: its id where it has one, else its type.
    /// </summary>
    public string ItemString
    {
        get { return string.IsNullOrEmpty(ItemId) ? ItemType.ToString() : ItemId; }
    }

    /// <summary>
    /// The monster a Monster valuable gives (ItemId names it); null for other valuables.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public PlayerMonster MonsterValuable
    {
        get { return ItemType == ValuableType.Monster ? new PlayerMonster { Id = ItemId } : null; }
    }
}
