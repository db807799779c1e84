/// <summary>
/// What an offer costs: diamonds, gold, a store purchase or watching a rewarded video.
/// </summary>
public enum PriceType
{
    Diamond,
    Gold,
    InAppPurchase,
    Video
}
