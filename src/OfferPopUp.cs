/*
 * Shows one Offer in a purchase popup and carries out the purchase in its currency. Configure
 * fills the title, price, stock line, VIP tag and layout, then reports readiness to PopUpManager.
 * ValidateAction branches on the price type: diamonds and gold are checked and spent here, in-app
 * purchases go to InAppManager, and rewarded videos go through Unity Ads. Each successful path
 * ends in ValidatePopUp or InAppPurchaseComplete, which raise the PopUpGeneric validated and
 * closed events. Declining logs analytics for non-IAP offers and then raises the declined and
 * closed events.
 */
using UnityEngine;
using UnityEngine.Advertisements;

using UnityEngine.UI;
using System;
using com.adjust.sdk;

public class OfferPopUp : PopUpGeneric
{
    Offer _offer;

    [SerializeField]
    LocalizedTextField _title;

    [SerializeField]
    LocalizedTextField _description;

    [SerializeField]
    Text _stock;

    [SerializeField]
    Text _price;

    [SerializeField]
    Image _currencyIcon;

    [SerializeField]
    Image _itemImage;

    [SerializeField]
    Sprite _diamondSprite;

    [SerializeField]
    Sprite _goldSprite;

    [SerializeField]
    OfferDisplay _display;

    [SerializeField]
    bool NeedCurrency = true;

    [SerializeField]
    GameObject _vipTag;

    [SerializeField]
    Text _vipText;

    [SerializeField]
    LocalizedTextField _vipPointName;

    [SerializeField]
    bool _autoLayout = true;

    string _shop;

    /// <summary>
    /// Starts not ready, so the updateReadystate call at the end of Configure makes the
    /// false-to-true change that notifies PopUpManager.
    /// </summary>
    public OfferPopUp()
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

    /// <summary>
    /// Returns this so callers can chain it after pushing the popup. _shop is used only as the
    /// "ShopTag" value in analytics and is passed on to in-app purchases.
    /// </summary>
    public OfferPopUp Configure(Offer offer, string shop = null)
    {
        _shop = shop;
        _offer = offer;

        if (_display != null)
        {
            // Registers with LoadingManager before the image load starts; onImageLoaded reports
            // completion for the same object.
            LoadingManager.Instance.RegisterObjectToLoad(this);
            _display.InitWithOffer(offer, onImageLoaded);   
        }

        CurrencyIcon = offer.PriceType;

        string id = offer.InAppIdGooglePlay;
        // In-app prices come from the store's formatted price, looked up by the Google Play id;
        // video offers show a localized label; diamond and gold prices are cast to long and shown
        // as plain numbers.
        if (offer.PriceType == PriceType.InAppPurchase)
        {
            _price.text = InAppManager.Instance.GetFormattedPriceOfInApp(id);
        }
        else if(offer.PriceType == PriceType.Video)
        {
            _price.text = LocalizationManager.Instance.Localize("Video");
        }
        else
        {
            Price = (long)offer.Price;
        }

        SetInStock();

        _description.text = OfferDisplay.PrettyCaption(_offer, true);

        // The centered price layout runs only for diamond and gold prices and needs a
        // CenteredPriceDisplay on the same object.
        if (offer.PriceType != PriceType.InAppPurchase && offer.PriceType != PriceType.Video)
            GetComponent<CenteredPriceDisplay>().UpdateLayout();

        if (offer.VIPPoints > 0)
        {
            _vipTag.gameObject.SetActive(true);
            _vipText.text = offer.VIPPoints.ToString();
            // This runs only for positive points, so 1 takes the singular key and 2 or more take
            // the plural key.
            _vipPointName.LocalizedText = offer.VIPPoints <= 1 ? "vippopup_vippoint" : "vippopup_vippoint_plural";
        }
        else
        {
            _vipTag.gameObject.SetActive(false);
        }

        // The description height is capped at 238 and the square image takes what is left of 520.
        // For example, a preferred height of 100 gives a 420x420 image anchored at y=220, while
        // 300 is capped to 238 and gives 282x282 at y=151.
        if (_autoLayout)
        {
            //try to fit the offer name
            float textHeight = Mathf.Min(238, _description.preferredHeight);
            _description.rectTransform.sizeDelta = new Vector2(_description.rectTransform.sizeDelta.x, textHeight);

            //resize the image accordingly
            float maxImageSize = 520 - textHeight;
            _itemImage.rectTransform.sizeDelta = new Vector2(maxImageSize, maxImageSize);
            _itemImage.rectTransform.anchoredPosition = new Vector2(0, maxImageSize / 2 + 10);
        }

        updateReadystate();

        return this;
    }

    void onImageLoaded(string texName, Texture2D tex)
    {
        LoadingManager.Instance.ReportObjectLoaded(this);
    }

    /// <summary>
    /// Shows what the player already owns of a single-item offer. Offers with more than one item
    /// hide the line, and item types not in the switch leave the text as it was while still showing
    /// it.
    /// </summary>
    void SetInStock()
    {
        if (_stock == null)
        {
            return;
        }
        if (_offer.Items.Count > 1)
        {
            _stock.gameObject.SetActive(false);
            return;
        }

        _stock.gameObject.SetActive(true);
        Valuable valuable = _offer.Items[0];
        switch (valuable.ItemType)
        {
            case ValuableType.Diamond:
                _stock.text = string.Format(LocalizationManager.Instance.Localize("offer_instockindicator"), ProgressionManager.Instance.PlayerProgression.Gems);
                break;

            case ValuableType.Gold:
                long gold = (long)ProgressionManager.Instance.PlayerProgression.Coins;
                _stock.text = string.Format(LocalizationManager.Instance.Localize("offer_instockindicator"), gold);
                break;

            case ValuableType.GoldKey:
                _stock.text = string.Format(LocalizationManager.Instance.Localize("offer_instockindicator"), ProgressionManager.Instance.PlayerData.GetSpecialItemCount("GoldKey"));
                break;

            case ValuableType.SpecialItem:
                _stock.text = string.Format(LocalizationManager.Instance.Localize("offer_instockindicator"),
                    ProgressionManager.Instance.PlayerData.GetSpecialItemCount(valuable.ItemId));
                break;
                
            // Box slots show two numbers, the monsters owned and the total slots, through a
            // different format key.
            case ValuableType.MonsterBoxSlot:
                int currentCount = ProgressionManager.Instance.PlayerData.MonstersInventory.Count;
                long boxSlot = ProgressionManager.Instance.PlayerData.TotalMonsterSlot;
                _stock.text = string.Format(LocalizationManager.Instance.Localize("offer_totalnumberslot"), currentCount, boxSlot);
                break;
        }
    }

    /// <summary>
    /// Diamond and gold show their sprite; in-app and video prices hide the icon.
    /// </summary>
    PriceType CurrencyIcon
    {
        set
        {
            if (_currencyIcon != null)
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
                }
            }
        }
    }

    public long Price
    {
        set
        {
            if (_price != null)
                _price.text = value.ToString();
        }
    }

    public void QuitAction()
    {
        // Cancelling is logged only for non-IAP offers; the declined event fires before the closed
        // event.
        if (Offer.PriceType != PriceType.InAppPurchase)
        {
            AnalyticsManager.Instance.TrackDesign("ShopOfferCancelled", "Offer", (string)Offer.Id, "ShopTag", _shop);
        }

        OnPopUpDeclined();
        OnPopUpClosed();
    }

    
    public void ValidateAction()
    {
        switch (Offer.PriceType)
        {
            case PriceType.Diamond:
                // If the player lacks the price, RequestForValuable gets ValidatePopUp as its
                // success callback and QuitPopUp as its cancel callback; nothing is spent in this
                // method on that path.
                if (!OfferManager.Instance.HasValuable(new Valuable(ValuableType.Diamond, (long)_offer.Price)))
                {
                    PopUpManager.Instance.RequestForValuable("shoppopup_notenoughdiamond_title", "shoppopup_notenoughdiamond_body", new Valuable(ValuableType.Diamond, (long)_offer.Price), "NotEnoughHC", ValidatePopUp, QuitPopUp);
                }
                else
                {
                    // The currency is spent before ValidatePopUp credits the offer.
                    ProgressionManager.Instance.SpendDiamonds((long)_offer.Price, Offer.Id);
                    ValidatePopUp(null);
                }
                break;
            case PriceType.Gold:
                if (!OfferManager.Instance.HasValuable(new Valuable(ValuableType.Gold, (long)_offer.Price)))
                {
                    PopUpManager.Instance.RequestForValuable("shoppopup_notenoughgold_title", "shoppopup_notenoughgold_body", new Valuable(ValuableType.Gold, (long)_offer.Price), "NotEnoughSC", ValidatePopUp, QuitPopUp);
                }
                else
                {
                    ProgressionManager.Instance.SpendCoins((long)_offer.Price, Offer.Id);
                    ValidatePopUp(null);
                }
                break;
            case PriceType.InAppPurchase:
                InAppManager.Instance.PurchaseInApp(_offer, _shop, InAppPurchaseComplete);
                break;
            case PriceType.Video:
                // If no rewarded video is ready, nothing happens and the popup stays open.
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    // Music is faded with 0 and 2 before the ad; HandleShowResult restores it with
                    // 1 and 1.
                    SoundManager.instance.FadeMusicVolumeControl(0f, 2f);
                    var options = new ShowOptions { resultCallback = HandleShowResult };
                    Advertisement.Show("rewardedVideo", options);
                }

                break;
        }
    }

    /// <summary>
    /// A successful purchase raises validated then closed, without calling ValidatePopUp or
    /// CreditOffer here; a failed one only closes.
    /// </summary>
    void InAppPurchaseComplete(bool result)
    {
        if (result)
        {
            OnPopUpValidated();
            OnPopUpClosed();

            AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN");
            Adjust.trackEvent(adjustEvent);
        }
        else
        {
            OnPopUpClosed();
        }
    }

    public void ValidatePopUp(System.Object sender)
    {
        if (this.Offer.PriceType != PriceType.InAppPurchase)
        {
            AnalyticsManager.Instance.TrackDesign("ShopOfferConfirmed", "Offer", (string)this.Offer.Id, "ShopTag", _shop);
        }

        // The VIP level is read before CreditOffer, so a level change caused by crediting pushes
        // the level-up popup with the previous level.
        int currentVipLevel = ProgressionManager.Instance.PlayerData.CurrentVIPLevel;

        OfferManager.Instance.CreditOffer(_offer);
        SoundManager.instance.PlaySound("Sound/SoundFX/sell_item");

        if (ProgressionManager.Instance.PlayerData.CurrentVIPLevel != currentVipLevel)
        {
            var vipPopup = PopUpManager.Instance.PushPopup("VIPLevelUpPopUp", 0f, PopUpManager.EPopUpAnimation.ElasticFromBottom) as VIPLevelUpPopup;
            vipPopup.InitializeText(currentVipLevel);
        }

        OnPopUpValidated();
        OnPopUpClosed();
    }

    public void QuitPopUp(System.Object sender)
    {
        QuitAction();
    }

    /// <summary>
    /// Only a finished ad shows the confirmation, counts the video and credits the offer; skipped
    /// or failed ads just log and leave the popup open.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        SoundManager.instance.FadeMusicVolumeControl(1f, 1f);

        switch (result)
        {
            case ShowResult.Finished:
                SoundManager.instance.PlaySound("Sound/SoundFX/sell_item");

                PurchaseConfirmationPopUp popUp = (PurchaseConfirmationPopUp)PopUpManager.Instance.PushPopup("ConfirmationOfPurchase");
                popUp.Configure(_offer);

                // Daily videos are counted per calendar day by comparing a "dd/MM/yyyy" string. A
                // new day resets the count to 1; otherwise the count is incremented, and both
                // cases save progression.
                string today = DateTime.Today.ToString("dd/MM/yyyy");
                if (ProgressionManager.Instance.PlayerData.VideoLastDate != today) 
                {
                    //first video advertisement of the day
                    ProgressionManager.Instance.PlayerData.VideoLastDate = today;
                    ProgressionManager.Instance.PlayerData.VideoSeen = 1;
                    ProgressionManager.Instance.SaveProgressionToDisk(false);
                }
                else
                {
                    ProgressionManager.Instance.PlayerData.VideoSeen = ProgressionManager.Instance.PlayerData.VideoSeen + 1;
                    ProgressionManager.Instance.SaveProgressionToDisk(false);
                }
                ValidatePopUp(null);

                AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN");
                Adjust.trackEvent(adjustEvent);

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
