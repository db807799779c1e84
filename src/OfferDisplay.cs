using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an offer (or a gift, or one valuable): its image and its caption.
/// </summary>
public class OfferDisplay : MonoBehaviour
{
    public Text Label;
    public Image Image;

    /// <summary>
    /// Shows the offer's caption and loads its image; onImageLoaded is called once it has loaded.
    /// </summary>
    public void InitWithOffer(Offer offer, ImageManager.ImageLoadFinishedHandler onImageLoaded = null)
    {
        Init(PrettyCaption(offer, false), offer.ImagePath, false, onImageLoaded);
    }

    /// <summary>
    /// The items of the offer or gift as "amount name", one a line when multiline, else joined by
    /// " + ".
    /// </summary>
    public static string PrettyCaption(Gift gift, bool multiline)
    {
        return string.Join(multiline ? "\n" : " + ", gift.Items.Select(item => item.Amount + " " + LocalizationManager.Instance.Localize(item.ItemString)));
    }

    /// <summary>
    /// Shows the caption and loads the content image at imagePath into Image.
    /// </summary>
    public void Init(string caption, string imagePath, bool hideWhileLoading, ImageManager.ImageLoadFinishedHandler onImageLoaded = null)
    {
        Label.text = caption;
        ContentImage loader = Image.GetComponent<ContentImage>();
        if (loader == null)
            loader = Image.gameObject.AddComponent<ContentImage>();
        loader.LoadImage(imagePath, onImageLoaded, hideWhileLoading);
    }

    /// <summary>
    /// Shows the valuable's amount and name with its image (content image "Items/&lt;item&gt;.png").
    /// </summary>
    public void InitWithValuable(Valuable valuable, ImageManager.ImageLoadFinishedHandler onImageLoaded, bool hideWhileLoading)
    {
        Init(valuable.Amount + " " + LocalizationManager.Instance.Localize(valuable.ItemString), "Items/" + valuable.ItemString + ".png", hideWhileLoading, onImageLoaded);
    }

    /// <summary>
    /// Shows the gift's caption with the image of its first item.
    /// </summary>
    public void InitWithGift(Gift gift, ImageManager.ImageLoadFinishedHandler onImageLoaded)
    {
        Init(PrettyCaption(gift, false), "Items/" + gift.Items[0].ItemString + ".png", false, onImageLoaded);
    }
}
