/// <summary>
/// The gacha's promotions (content data: GachaPromotions.json).
/// </summary>
public class GachaManager
{
    private const string PromotionsFileName = "GachaPromotions.json";

    private static GachaManager _instance = new GachaManager();

    public static GachaManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The definition holding the promotion, or null.
    /// </summary>
    public PromotionDefinition GetPromotion(string promoId)
    {
        return PromotionDefinition.Find(PromotionsFileName, promoId);
    }
}
