using System.Collections.Generic;

/// <summary>
/// The shop's offers and promotions (content data: Offers.json and OfferPromotions.json), and the
/// crediting of what the player gets.
/// </summary>
public class OfferManager
{
    private const string OffersFileName = "Offers.json";
    private const string PromotionsFileName = "OfferPromotions.json";

    private static OfferManager _instance = new OfferManager();

    public static OfferManager Instance
    {
        get { return _instance; }
    }

    public List<Offer> GetOffers()
    {
        return FileManager.Instance.GetJSONObject<List<Offer>>(OffersFileName, mayBeMissing: true) ?? new List<Offer>();
    }

    /// <summary>
    /// The definition holding the promotion, or null.
    /// </summary>
    public PromotionDefinition GetPromotion(string promoId)
    {
        return PromotionDefinition.Find(PromotionsFileName, promoId);
    }

    /// <summary>
    /// True when the player owns at least the valuable's amount of diamonds or gold.
    /// </summary>
    public bool HasValuable(Valuable valuable)
    {
        PlayerProgression progression = ProgressionManager.Instance.PlayerProgression;
        switch (valuable.ItemType)
        {
            case ValuableType.Diamond:
                return progression.Gems >= valuable.Amount;
            case ValuableType.Gold:
                return progression.Coins >= valuable.Amount;
        }
        return false;
    }

    /// <summary>
    /// Gives the player every item and the VIP points of the offer or gift (so CurrentVIPLevel is up
    /// to date on return), then saves the progression unless told not to.
    /// </summary>
    public void CreditOffer(Gift offer, bool save = true)
    {
        foreach (Valuable item in offer.Items)
            CreditValuable(item, false);
        ProgressionManager.Instance.PlayerData.VIPPoints += offer.VIPPoints;
        if (save)
            ProgressionManager.Instance.SaveProgressionToDisk(false);
    }

    /// <summary>
    /// Gives the player the valuable; saves the progression when save is true.
    /// </summary>
    public void CreditValuable(Valuable valuable, bool save)
    {
        PlayerProgression progression = ProgressionManager.Instance.PlayerProgression;
        PlayerData data = progression.CompressedData;
        switch (valuable.ItemType)
        {
            case ValuableType.Diamond:
                progression.Gems += valuable.Amount;
                break;
            case ValuableType.Gold:
                progression.Coins += valuable.Amount;
                break;
            case ValuableType.GoldKey:
                data.SpecialItems["GoldKey"] = data.GetSpecialItemCount("GoldKey") + valuable.Amount;
                break;
            case ValuableType.SpecialItem:
                data.SpecialItems[valuable.ItemId] = data.GetSpecialItemCount(valuable.ItemId) + valuable.Amount;
                break;
            case ValuableType.MonsterBoxSlot:
                data.PurchasedMonsterSlot += valuable.Amount;
                break;
        }
        if (save)
            ProgressionManager.Instance.SaveProgressionToDisk(false);
    }
}
