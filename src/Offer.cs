/// <summary>
/// An offer of the shop: the items (and VIP points) of a gift, sold for a price of some type.
/// </summary>
public class Offer : Gift
{
    public SecureValue<string> Id;

    public PriceType PriceType;

    /// <summary>
    /// Diamonds or gold to pay; unused for store and video offers.
    /// </summary>
    public SecureValue<long> Price;

    /// <summary>
    /// The store's product id, used for the price lookup and the purchase on every platform.
    /// </summary>
    public string InAppIdGooglePlay;

    /// <summary>
    /// True when a store offer opens the offer popup first instead of buying at once.
    /// </summary>
    public bool ShowPopUp;

    /// <summary>
    /// Content image of the offer (under Content/).
    /// </summary>
    public string ImagePath;

    /// <summary>
    /// The promotion running on this offer, or null: its annotation and tag.
    /// </summary>
    public PromotionPeriod Promotion;

    /// <summary>
    /// The price as shown: the store's price for store offers, else the amount.
    /// </summary>
    public string FormattedPrice
    {
        get { return PriceType == PriceType.InAppPurchase ? InAppManager.Instance.GetFormattedPriceOfInApp(InAppIdGooglePlay) : Price.ToString(); }
    }
}
