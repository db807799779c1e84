using System;

/// <summary>
/// Buys store offers through the app store; only a paid purchase credits the offer.
/// </summary>
public class InAppManager
{
    private static InAppManager _instance = new InAppManager();

    public static InAppManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// True when the store can be reached.
    /// </summary>
    public bool IAPReady
    {
        get { return AppStore.Reachable; }
    }

    /// <summary>
    /// The store's price of the product, or an empty text when the store has none.
    /// </summary>
    public string GetFormattedPriceOfInApp(string productId)
    {
        return AppStore.GetPrice(productId) ?? string.Empty;
    }

    /// <summary>
    /// Buys the offer's product; when paid the offer is credited and the purchase confirmation shown,
    /// then the callback hears the answer.
    /// </summary>
    public void PurchaseInApp(Offer offer, string shopTag, Action<bool> callback)
    {
        AppStore.Purchase(offer.InAppIdGooglePlay, paid =>
        {
            if (paid)
            {
                OfferManager.Instance.CreditOffer(offer);
                ((PurchaseConfirmationPopUp)PopUpManager.Instance.PushPopup("ConfirmationOfPurchase")).Configure(offer);
            }
            callback(paid);
        });
    }
}
