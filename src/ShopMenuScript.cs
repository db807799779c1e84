using UnityEngine;

/// <summary>
/// The shop menu: a card for each offer of the shop under Content.
/// </summary>
public class ShopMenuScript : MenuScript
{
    public RectTransform Content;

    void Awake()
    {
        foreach (Offer offer in OfferManager.Instance.GetOffers())
            OfferCard.Instantiate(offer, "Main").transform.SetParent(Content, false);
    }
}
