/*
 * Confirmation popup shown after a purchase, and pushed by OfferPopUp after a finished rewarded
 * video. Configure shows the offer's image and caption, a VIP tag for positive points and the same
 * fitted layout as the offer popup, then reports readiness. ValidateAction only closes the popup
 * and grants nothing. Video offers close at once; in-app offers play the sale sound and close.
 * Other price types do nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;

using UnityEngine.UI;
using System;

public class PurchaseConfirmationPopUp : PopUpGeneric
{
    Offer _offer;

    [SerializeField]
    LocalizedTextField _title;

    [SerializeField]
    LocalizedTextField _description;

    [SerializeField]
    OfferDisplay _display;

    [SerializeField]
    Text _vipText;

    [SerializeField]
    GameObject _vipTag;

    [SerializeField]
    LocalizedTextField _vipPointName;

    [SerializeField]
    bool NeedCurrency = true;

    [SerializeField]
    bool _autoLayout = true;

    bool _doAValidation = false;

    public PurchaseConfirmationPopUp()
    {
        _isReady = false;
    }

    public Offer Offer
    {
        get
        {
            return _offer;
        }

        set
        {
            _offer = value;
        }
    }

    public override bool NeedCurrencyDisplayed { get { return NeedCurrency; } }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public PurchaseConfirmationPopUp Configure(Offer offer)
    {
        _offer = offer;

        if (_display != null)
        {
            // Registration is paired with onImageLoaded, which reports this object as loaded.
            LoadingManager.Instance.RegisterObjectToLoad(this);
            _display.InitWithOffer(_offer, onImageLoaded);
        }
        
        // The caption goes to the display's own label rather than to _description, which is used
        // only to measure height for the layout.
        _display.Label.text = OfferDisplay.PrettyCaption(_offer, true);

        if (offer.VIPPoints > 0)
        {
            _vipTag.gameObject.SetActive(true);
            _vipText.text = offer.VIPPoints.ToString();
            _vipPointName.LocalizedText = offer.VIPPoints <= 1 ? "vippopup_vippoint" : "vippopup_vippoint_plural";
        }
        else
        {
            _vipTag.gameObject.SetActive(false);
        }


        // The description height is capped at 238 and the display image takes 520 minus that. For
        // example, a height of 200 gives a 320x320 image anchored at y=170.
        if (_autoLayout)
        {
            //try to fit the offer name
            float textHeight = Mathf.Min(238, _description.preferredHeight);
            _description.rectTransform.sizeDelta = new Vector2(_description.rectTransform.sizeDelta.x, textHeight);

            //resize the image accordingly
            float maxImageSize = 520 - textHeight;
            _display.Image.rectTransform.sizeDelta = new Vector2(maxImageSize, maxImageSize);
            _display.Image.rectTransform.anchoredPosition = new Vector2(0, maxImageSize / 2 + 10);
        }

        updateReadystate();

        return this;
    }

    void onImageLoaded(string texName, Texture2D tex)
    {
        LoadingManager.Instance.ReportObjectLoaded(this);
    }

    public void QuitAction()
    {
        OnPopUpDeclined();
        OnPopUpClosed();
    }

    /// <summary>
    /// Neither branch raises the validated event; only the closed event fires. Diamond and gold
    /// offers leave the popup open.
    /// </summary>
    public void ValidateAction()
    {
        if (this.Offer.PriceType == PriceType.Video)
        {
            OnPopUpClosed();
        }
        else if (this.Offer.PriceType == PriceType.InAppPurchase)
            ValidatePopUp(null);
    }

    private void ValidatePopUp(System.Object sender)
    {
        SoundManager.instance.PlaySound("Sound/SoundFX/sell_item");

        OnPopUpClosed();
    }

    public void QuitPopUp(System.Object sender)
    {
        QuitAction();
    }
}
