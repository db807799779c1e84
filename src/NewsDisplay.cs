/*
 * Fills one news panel from a NewsModel: title, caption, an optional countdown, a cover image and
 * an optional call-to-action button that follows the model's link. SetModel drives the setup, and
 * ConfigureCaptionAndLink builds the caption either from the model's caption key or from the
 * promotions listed in PromoId. The ready callback given to SetModel fires only when the cover
 * image has loaded. Clicking the button, wired in Start, checks the event-unlock rule, then logs
 * analytics, travels to the link and raises OnCallToActionClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewsDisplay : MonoBehaviour
{
    [SerializeField]
    LocalizedTextField _title;

    [SerializeField]
    TimerText _timer;

    [SerializeField]
    LocalizedTextField _caption;

    [SerializeField]
    Outline _captionStroke;

    public Button CallToActionButton;
    
    [SerializeField]
    LocalizedTextField _callToActionText;

    [SerializeField]
    ContentImage _cover;

    [SerializeField]
    RectTransform _contentSize;

    [SerializeField]
    Text _pagination;

    /// <summary>
    /// Write-only: the value is ignored when no pagination Text is assigned, so callers can set it
    /// on layouts that have none.
    /// </summary>
    public string Pagination
    {
        set {
            if (_pagination != null) _pagination.text = value;
        }
    }

    public event EventHandler OnCallToActionClicked;

    NewsModel _model = null;

    /// <summary>
    /// Ready callback stored by SetModel; HandleCoverLoaded calls it at most once and then clears
    /// it.
    /// </summary>
    Utils.CallbackHandler _OnIsReadyCallBack;

    void Start()
    {
        CallToActionButton.onClick.AddListener(CallToActionClicked);
    }


    public void SetModel(NewsModel model, Utils.CallbackHandler OnIsReadyCallBack = null)
    {
        _model = model;
        _OnIsReadyCallBack = OnIsReadyCallBack;
        _title.LocalizedText = model.Title;
        _captionStroke.effectColor = Utils.ParseColor(model.captionStrokeColor);
        ConfigureCaptionAndLink(model);
        // The timer is hidden when the model disables it or when the end date is
        // DateTime.MaxValue; otherwise it counts toward that end date.
        if (!model.showTimer || model.GetEndDateTime(System.DateTime.Now) == System.DateTime.MaxValue)
            _timer.gameObject.SetActive(false);
        else
        {
            _timer.gameObject.SetActive(true);
            _timer.ReferenceDate = model.GetEndDateTime(System.DateTime.Now);
        }
        // Readiness is reported from HandleCoverLoaded once this load finishes, not at the end of
        // SetModel.
        _cover.LoadImage(model.CoverTexturePath,new ImageManager.ImageLoadFinishedHandler(HandleCoverLoaded),true);
        BestFitStaticFont.UpdateFontSizes(this.gameObject);
    }

    void ConfigureCaptionAndLink(NewsModel model)
    {
        string caption;
        if (!string.IsNullOrEmpty(model.PromoId))
        {
            string promoLocKey = string.Empty;
            // Ids may be separated by spaces, commas or semicolons, and empty pieces are dropped,
            // so "a, b;" gives ["a", "b"].
            string[] promoIds = model.PromoId.Split(" ,;".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string promoId in promoIds)
            {
                // Gacha promotions are looked up first; the offer manager is tried only when that
                // lookup returns null, and ids found in neither are skipped.
                PromotionDefinition def = GachaManager.Instance.GetPromotion(promoId);
                if (def == null)
                    def = OfferManager.Instance.GetPromotion(promoId);

                if (def == null)
                    continue;

                if (def.IsActive(promoId))
                {
                    //we use as reference the current period for setting the header,
                    //because it must be the one that is active or incoming.
                    PromotionPeriod currentPeriod = def.CurrentPeriod(promoId);

                    if (currentPeriod != null && currentPeriod.DailyNews)
                    {
                        // Keys are joined with a backslash followed by n, two characters in the
                        // string. For example, ids a and b both qualifying give
                        // "$a_news\n$b_news", which is localized as one string.
                        if (promoLocKey.Length > 0)
                            promoLocKey += "\\n";
                        promoLocKey += "$" + promoId + "_news";
                    }
                }
                
            }
            // If no promotion qualifies, promoLocKey is still empty when it is passed to Localize.
            caption = LocalizationManager.Instance.Localize(promoLocKey);
        }
        else
        {
            caption = LocalizationManager.Instance.Localize(model.Caption);
        }


        // The link is parsed as an offer only to fill the "(price)" placeholder; a link that
        // yields no offer replaces it with an empty string.
        Offer o = DeepLinkManager.Instance.ParseOffer(model.link);
        {
            string priceText = string.Empty;
            if (o != null)
            {
                priceText = o.FormattedPrice;
            }
            caption = caption.Replace("(price)", priceText);
            _caption.text = caption;

            // The button appears only when both the label key and the link are set; the caption is
            // sized to the content area in either case.
            if (string.IsNullOrEmpty(model.callToAction) || string.IsNullOrEmpty(model.link))
            {
                CallToActionButton.gameObject.SetActive(false);
                _caption.rectTransform.sizeDelta = _contentSize.sizeDelta;
            }
            else
            {
                CallToActionButton.gameObject.SetActive(true);
                _callToActionText.LocalizedText = model.callToAction;
                _caption.rectTransform.sizeDelta = _contentSize.sizeDelta;
            }
            
        }
    }
    
    void HandleCoverLoaded(string texName, Texture2D tex)
    {
        if (_OnIsReadyCallBack != null)
        {
            _OnIsReadyCallBack(this);
            _OnIsReadyCallBack = null;
        }
    }

    public void CallToActionClicked()
    {
        if (_model != null
            && !string.IsNullOrEmpty(_model.link))
        {
            // Links into the event menus are blocked until the tutorial unlocks events; the locked
            // message returns before analytics or navigation happen.
            if (_model.link.StartsWith("CampaignMenu/Events") || _model.link.StartsWith("CampaignDetailMenu/Events"))
            {
                if (!TutorialManager.Instance.IsEventUnlocked())
                {
                    PopUpManager.Instance.ShowMessage("campaignmenu_eventlocked_title", "campaignmenu_eventlocked_body", "ok_button");
                    return;
                }
            }

            // Analytics and navigation run only once the gate has passed; listeners are told last,
            // with null event args.
            AnalyticsManager.Instance.TrackDesign("FollowDailyNews", "id", _model.id);
            DeepLinkManager.Instance.TravelTo(_model.link, MenuManager.EMenuAnimation.OLDLEFTNEWUP);
            if (OnCallToActionClicked != null)
                OnCallToActionClicked(this, null);
        }
    }
}
