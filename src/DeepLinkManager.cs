/// <summary>
/// Follows links inside the game: "Menu/..." shows that menu.
/// </summary>
public class DeepLinkManager
{
    private static DeepLinkManager _instance = new DeepLinkManager();

    public static DeepLinkManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The offer of the shop that a link "ShopMenu/&lt;offer id&gt;" names, else null.
    /// </summary>
    public Offer ParseOffer(string link)
    {
        string[] parts = (link ?? string.Empty).Split('/');
        if (parts.Length < 2 || parts[0] != "ShopMenu")
            return null;
        return OfferManager.Instance.GetOffers().Find(offer => (string)offer.Id == parts[1]);
    }

    public void TravelTo(string link, MenuManager.EMenuAnimation animation)
    {
        MenuManager.Instance.ShowMenu(link.Split('/')[0], animation);
    }
}
