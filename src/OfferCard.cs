/*
 * Shows one shop offer as a clickable card and runs its purchase flow. The static Instantiate
 * builds the card from a prefab and fills in the price, currency icon, VIP tag and promotion tags
 * from the Offer. A click first checks the monster slot limit, then branches on price type. Gold
 * and diamond offers open a confirmation pop-up. In-app purchases, when server boot data enables
 * them, go through the pop-up or straight to the store. Video offers are gated by a daily view
 * cap. A confirmed or successful purchase ends in HandleOfferPurchased, which logs analytics and
 * raises OfferProceeded.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class OfferCard : OfferDisplay
{
    public delegate void OfferProceededEvent(Offer offer);
    /// <summary>
    /// Raised with the offer after a confirmation pop-up is validated or an in-app purchase reports
    /// success.
    /// </summary>
    public event OfferProceededEvent OfferProceeded;

    Offer _offer;

    [SerializeField]
    Button _button;
    [SerializeField]
    Image _currencyIcon;
    [SerializeField]
    Text _price;
    [SerializeField]
    Sprite _diamondSprite;
    [SerializeField]
    Sprite _goldSprite;
    [SerializeField]
    Sprite _videoSprite;

    public Image OfferImage;
    public Text OfferText;

    public Text AnnotationText;
    public GameObject AnnotationStrikethrough;
    public Sprite RedTab;

    public GameObject VIPTag;
    public Text VIPText;

    string _shopCategory;

    public Offer Offer
    {
        get { return _offer; }
        set { _offer = value; }
    }

    void Start()
    {
        _button.onClick.AddListener(HandleButtonClicked);

        // Sets the starting button state for video offers, disabling the button if today's cap is
        // already reached.
        if (Offer.PriceType == PriceType.Video)
        {
            CanUseVideo();
        }
    }

    /// <summary>
    /// Write-only. Only gold and diamond show an icon; in-app and video offers hide it.
    /// </summary>
    PriceType CurrencyIcon
    {
        set
        {
            switch (value)
            {
                case PriceType.Diamond:
                    _currencyIcon.gameObject.SetActive(true);
                    _currencyIcon.sprite = _diamondSprite;
                    break;
                case PriceType.Gold:
                    _currencyIcon.gameObject.SetActive(true);
                    _currencyIcon.sprite = _goldSprite;
                    break;
                case PriceType.InAppPurchase:
                    _currencyIcon.gameObject.SetActive(false);
                    break;
                case PriceType.Video:
                    _currencyIcon.gameObject.SetActive(false);
                    break;
            };
        }
    }

    public long Price
    {
        get { return int.Parse(_price.text); }
        // Reads _offer, so the offer must be assigned before Price, which Instantiate does. In-app
        // offers ignore the value and show the store's formatted price, and video offers show a
        // localized label; both are centered in a 240 by 80 box. Other prices write the number and
        // let CenteredPriceDisplay redo the layout.
        set
        {
            if(_offer.PriceType == PriceType.InAppPurchase)
            {
                this._price.text = InAppManager.Instance.GetFormattedPriceOfInApp(_offer.InAppIdGooglePlay);
                this._price.rectTransform.offsetMin = new Vector2(-120, -40);
                this._price.rectTransform.offsetMax = new Vector2(120, 40);
                this._price.alignment = TextAnchor.MiddleCenter;
            }
            else if (_offer.PriceType == PriceType.Video)
            {
                this._price.text = LocalizationManager.Instance.Localize("Video");
                this._price.rectTransform.offsetMin = new Vector2(-120, -40);
                this._price.rectTransform.offsetMax = new Vector2(120, 40);
                this._price.alignment = TextAnchor.MiddleCenter;
            }
            else
            {
                this._price.text = value.ToString();
                this.GetComponent<CenteredPriceDisplay>().UpdateLayout();
            }
        }
    }

    void Update()
    {
        // While capped, the label counts down to local midnight; at 22:30, for example, it shows
        // one and a half hours. CanUseVideo runs each frame so the button re-enables once the
        // stored date no longer matches today.
        if(this.Offer.PriceType == PriceType.Video && _videoCountdown)
        {
            this._price.text = LocalizationManager.Instance.LocalizeTime(DateTime.Today.AddDays(1) - DateTime.Now);
			CanUseVideo ();
        }
		if (this.Offer.PriceType == PriceType.Video && !_videoCountdown)
        {
			this._price.text = LocalizationManager.Instance.Localize("Video");
        }
    }

    /// <summary>
    /// Only the first item is checked. For a monster slot offer, the amount plus the slots already
    /// bought must not exceed the configured maximum. With a maximum of 10 and 8 bought, an offer
    /// of 2 passes and one of 3 fails. The sum is computed in long.
    /// </summary>
    bool CanPurchase()
    {
        if (_offer.Items[0].ItemType == ValuableType.MonsterBoxSlot && 
            (long)_offer.Items[0].Amount + (long)ProgressionManager.Instance.PlayerData.PurchasedMonsterSlot > GlobalGameConfigManager.Instance.GameConfig.MaxPurchasableSlots)
        {
            return false;
        }

        return true;
    }

    void DisplayErrorPopUp()
    {
        // Only monster slot offers get a message here, matching the only case where CanPurchase
        // fails.
        if (_offer.Items[0].ItemType == ValuableType.MonsterBoxSlot)
        {
            string message = string.Format(LocalizationManager.Instance.Localize("monsterbox_exceedcapacity_body"), GlobalGameConfigManager.Instance.GameConfig.MaxPurchasableSlots);
            PopUpManager.Instance.ShowMessage("monsterbox_exceedcapacity_title", message);
        }
    }

    void OpenValidationPopUp()
    {
        // In-app offers open the pop-up only when the store is ready; otherwise a
        // store-not-reached message is shown.
        if (_offer.PriceType != PriceType.InAppPurchase)
        {
            OfferPopUp currentPopUp = PopUpManager.Instance.ShowOffer(_offer, PopUpManager.EPopUpAnimation.ScaleUp, 0f, _shopCategory);
            currentPopUp.PopUpValidated += HandleOfferPurchased;
        }
		else
        {
			if (InAppManager.Instance.IAPReady)
            {
                OfferPopUp currentPopUp = PopUpManager.Instance.ShowOffer(_offer, PopUpManager.EPopUpAnimation.ScaleUp, 0f, _shopCategory);
                currentPopUp.PopUpValidated += HandleOfferPurchased;
            }
            else
            {
                PopUpManager.Instance.ShowMessage("inapp_storenotreached_title", "inapp_storenotreached_body");
            }
        }
    }

    void HandleOfferPurchased(object sender)
    {
        // Each non-monster item is credited to analytics, and only for purchases that are not
        // in-app.
        if (_offer.PriceType != PriceType.InAppPurchase)
        {
            foreach(Valuable item in _offer.Items)
            {
                if (item.ItemType != ValuableType.Monster)
                {
                    AnalyticsManager.Instance.TrackResource(TransactionType.Credit, item.ItemString, (long)item.Amount, "OfferPurchase", _offer.Id);
                }
            }
        }

        if(OfferProceeded != null)
        {
            OfferProceeded(_offer);
        }

        // Rechecks the cap after a video reward so the card can switch to its countdown once the
        // limit is reached.
        if(_offer.PriceType == PriceType.Video)
        {
            CanUseVideo();
        }
    }

    void HandleButtonClicked()
    {
        if (!CanPurchase())
        {
            DisplayErrorPopUp();
            return;
        }
        switch (_offer.PriceType)
        {
            case PriceType.Gold:
            case PriceType.Diamond:
                // Gold and diamond clicks are tracked only when the card has a shop category.
                if(!string.IsNullOrEmpty(_shopCategory))
                {
                    AnalyticsManager.Instance.TrackDesign("ClickOfferCard", "Offer", this.Offer.Id, "ShopTag", _shopCategory);
                }
                OpenValidationPopUp();
                break;
            case PriceType.InAppPurchase:
				// Server boot data can disable in-app purchases. Offers with ShowPopUp confirm
				// first; the rest go straight to the store, which reports back through
				// purchaseCallback.
				if (UpdateManager.GetLocalRegistry().ServerBootData.version.IAPEnabled){
					if (_offer.ShowPopUp)
					{
						OpenValidationPopUp();
					}
					else
					{
						AnalyticsManager.Instance.TrackDesign("ClickIAPOfferCard", "Offer", this.Offer.Id);
						InAppManager.Instance.PurchaseInApp(_offer, _shopCategory, purchaseCallback);
					}
				}
				else
				{
					string title = LocalizationManager.Instance.Localize("shoppopup_purchasedisabled_title");
					string body = LocalizationManager.Instance.Localize("shoppopup_purchasedisabled_body");
					PopUpManager.Instance.ShowMessage (title, body);
				}
                break;
            case PriceType.Video:
                // When the cap is reached, the click only plays a sound.
                if (CanUseVideo())
                {
                    AnalyticsManager.Instance.TrackDesign("ClickOfferCard", "Offer", this.Offer.Id, "ShopTag", _shopCategory);
                    OpenValidationPopUp();
                }
                else
                {
                    SoundManager.instance.PlaySound("Sound/SoundFX/card_swap");
                }
                break;
        }
    }

    /// <summary>
    /// A false result does nothing.
    /// </summary>
    private void purchaseCallback(bool result)
    {
        if (result)
        {
            HandleOfferPurchased(null);
        }
    }

    public static OfferCard Instantiate(Offer offer, string category)
    {
        var card =
            Utils.InstantiatePrefab("OfferCard").GetComponent<OfferCard>();
        // The offer is set before CurrencyIcon and Price because the Price setter reads it.
        card._offer = offer;
        card.InitWithOffer(offer);
        card.CurrencyIcon = offer.PriceType;
        card.Price = offer.Price;
        card._shopCategory = category;

        card.OfferImage.gameObject.SetActive(false);
        card.AnnotationText.gameObject.SetActive(false);

        // The VIP tag shows only for a positive point count.
        if(offer.VIPPoints > 0)
        {
            card.VIPTag.SetActive(true);
            card.VIPText.text = offer.VIPPoints.ToString();
        }
        else
        {
            card.VIPTag.gameObject.SetActive(false);
        }

        // Video offers get a red tab with the localized free label; a promotion tag handled below
        // can overwrite its text and image.
        if (offer.PriceType == PriceType.Video)
        {
            card.OfferImage.gameObject.SetActive(true);
            card.OfferText.text = LocalizationManager.Instance.Localize("free_notification");
            BestFitStaticFont.UpdateFontSize(card.OfferText);
            card.OfferImage.sprite = card.RedTab;
        }

        if (offer.Promotion != null)
        {
            var annotation = offer.Promotion.annotation;
            if (!string.IsNullOrEmpty(annotation))
            {
                card.AnnotationText.gameObject.SetActive(true);
                // A leading underscore marks the annotation as struck through and is removed
                // before localization. The strike line is scaled to the text width divided by 93,
                // clamped to 1 through 2: a width of 140 gives 1.505, 60 gives 1 and 250 gives 2.
                if (annotation.StartsWith("_"))
                {
                    annotation = annotation.Substring(1);
                    card.AnnotationStrikethrough.SetActive(true);
                    card.AnnotationText.text = LocalizationManager.Instance.Localize(annotation);
                    BestFitStaticFont.UpdateFontSize(card.AnnotationText);
                    float textWidth = card.AnnotationText.preferredWidth;
                    card.AnnotationStrikethrough.transform.localScale = new Vector3(Mathf.Min(2f, Mathf.Max(1f, textWidth / 93f)), 1f, 1f);
                }
                else
                {
                    card.AnnotationText.text = LocalizationManager.Instance.Localize(annotation);
                    BestFitStaticFont.UpdateFontSize(card.AnnotationText);
                    card.AnnotationStrikethrough.SetActive(false);
                }
            }
            if (!string.IsNullOrEmpty(offer.Promotion.tagImage ) || !string.IsNullOrEmpty(offer.Promotion.tagText))
            {
                string tag = string.Empty;
                card.OfferImage.gameObject.SetActive(true);
                if (!string.IsNullOrEmpty(offer.Promotion.tagText))
                {
                    tag = offer.Promotion.tagText;
                }
                card.OfferText.text = LocalizationManager.Instance.Localize(tag);
                BestFitStaticFont.UpdateFontSize(card.OfferText);
                // "gold" or no image keeps the prefab's sprite and "red" uses RedTab. Any other
                // value is loaded into the tab by a ContentImage component added at runtime.
                if (offer.Promotion.tagImage == "gold" || string.IsNullOrEmpty(offer.Promotion.tagImage ))
                {
                }
                else if (offer.Promotion.tagImage == "red")
                {
                    card.OfferImage.sprite = card.RedTab;
                }
                else
                {
                    ContentImage image = card.OfferImage.gameObject.AddComponent<ContentImage>();
                    image.LoadImage(offer.Promotion.tagImage);
                }
            }
        }

        return card;
    }

    bool _videoCountdown;

    /// <summary>
    /// The cap applies when the stored last video date equals today in dd/MM/yyyy form and the seen
    /// count has reached VideoCap. With a cap of 3 and 3 seen today it returns false; on another
    /// day it returns true whatever the count. Entering or leaving the capped state toggles the
    /// button's interactable flag and _videoCountdown, which Update reads.
    /// </summary>
    bool CanUseVideo()
    {
        if (ProgressionManager.Instance.PlayerData.VideoLastDate == DateTime.Today.ToString("dd/MM/yyyy") && ProgressionManager.Instance.PlayerData.VideoSeen >= GlobalGameConfigManager.Instance.GameConfig.VideoCap)
        {
            if (!_videoCountdown)
            {                
                _videoCountdown = true;
                GetComponent<Button>().interactable = false;
            }
            
            return false;
        }

        if (_videoCountdown)
        {
            _videoCountdown = false;
            GetComponent<Button>().interactable = true;
        }

        return true;
    }
}
