/*
 * Popup for claiming a promotional gift, with three rotating ray images behind it. Configure shows
 * the gift, lays out the text and image, and can redeem the gift at once when preClaim is set. The
 * claim button, wired in Configure, runs ValidateAction: that redeems the gift unless it was
 * already redeemed, or returns it to the inbox when it cannot be claimed, then closes. Like the
 * other popups, it starts not ready and notifies PopUpManager at the end of Configure.
 */
using UnityEngine;

using UnityEngine.UI;
using System;

public class PromotionalGiftPopUp : PopUpGeneric
{
    PromotionalGiftModel _model;

    [SerializeField]
    LocalizedTextField _title;

    [SerializeField]
    LocalizedTextField _description;

    [SerializeField]
    OfferDisplay _display;

    [SerializeField]
    Text _explanation;

    [SerializeField]
    Image _itemImage;

    [SerializeField]
    Button _claimButton;

    [SerializeField]
    bool _autoLayout = true;

    /// <summary>
    /// True when Configure has already redeemed the gift, so ValidateAction must not redeem it
    /// again.
    /// </summary>
    bool _preclaimed = false;

    Image _ray1;
    Image _ray2;
    Image _ray3;

    public PromotionalGiftPopUp()
    {
        _isReady = false;
    }

    public override bool NeedCurrencyDisplayed { get { return false; } }

    // Use this for initialization
    void Start()
    {
        // The rays are found by child name in Start, and Update uses them every frame from then
        // on.
        _ray1 = Utils.FindComponent<Image>(gameObject, "Ray1");
        _ray2 = Utils.FindComponent<Image>(gameObject, "Ray2");
        _ray3 = Utils.FindComponent<Image>(gameObject, "Ray3");
    }

    void OnDestroy()
    {
    }

    public PromotionalGiftPopUp Configure(PromotionalGiftModel model, bool preClaim = false)
    {
        _model = model;
        // The listener is added on every Configure call.
        _claimButton.onClick.AddListener(ValidateAction);

        _preclaimed = preClaim;
        if (_preclaimed)
        {
            // Pre-claiming redeems the gift before anything is shown, and skips the CanClaim check
            // that ValidateAction makes.
            ProgressionManager.Instance.PlayerData.RedeemPromotionalGift(_model, true);
        }

        if (_display != null)
        {
            LoadingManager.Instance.RegisterObjectToLoad(this);
            _display.InitWithGift(_model.gift, onImageLoaded);
        }

        _description.text = OfferDisplay.PrettyCaption(_model.gift, true);

        // Same fitting as the offer popup but with 450 of room: a preferred height of 100 gives a
        // 350x350 image anchored at y=185.
        if (_autoLayout)
        {
            //try to fit the offer name
            float textHeight = Mathf.Min(238, _description.preferredHeight);
            _description.rectTransform.sizeDelta = new Vector2(_description.rectTransform.sizeDelta.x, textHeight);

            //resize the image accordingly
            float maxImageSize = 450 - textHeight;
            _itemImage.rectTransform.sizeDelta = new Vector2(maxImageSize, maxImageSize);
            _itemImage.rectTransform.anchoredPosition = new Vector2(0, maxImageSize / 2 + 10);
        }

        updateReadystate();

        return this;
    }

    /// <summary>
    /// The rays turn clockwise at about 2.5, 5.8 and 8.3 degrees per second, so they drift against
    /// one another.
    /// </summary>
    void Update()
    {
        _ray1.transform.localEulerAngles += new Vector3(0, 0, -Time.deltaTime * 2.5f);
        _ray2.transform.localEulerAngles += new Vector3(0, 0, -Time.deltaTime * 2.321f * 2.5f);
        _ray3.transform.localEulerAngles += new Vector3(0, 0, -Time.deltaTime * 3.321f * 2.5f);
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

    public void ValidateAction()
    {
        int currentVIPLevel = ProgressionManager.Instance.PlayerData.CurrentVIPLevel;

        // The button is disabled first so a second press cannot redeem twice while the popup
        // closes.
        _claimButton.enabled = false;

        if (!_preclaimed)
        {
            //if the promo gift is from a promotion, it must be currently redeemable
            //while in non promo gift it will always be valid

            if (_model.gift.CanClaim())
            {
                ProgressionManager.Instance.PlayerData.RedeemPromotionalGift(_model, true);
            }
            else
            {
                // Not valid, we send it back to the inbox
				PopUpManager.Instance.ShowMessage("redeemcode_couldnotclaim_title", "redeemcode_couldnotclaim_body", "ok_button");
				InboxManager.Instance.SendGameplayMessage("promotionalgiftpostponed_title", "promotionalgiftpopup_explanation", "promotionalgiftpopup_explanation", _model.gift);
			}
		}

        // Validated and closed fire whether the gift was redeemed or sent back to the inbox.
        OnPopUpValidated();
        OnPopUpClosed();

        // The level-up popup appears only when redeeming raised the VIP level, and it is given the
        // level from before.
        if (ProgressionManager.Instance.PlayerData.CurrentVIPLevel > currentVIPLevel)
        {
            var vipPopup = PopUpManager.Instance.PushPopup("VIPLevelUpPopUp") as VIPLevelUpPopup;
            vipPopup.InitializeText(currentVIPLevel);
        }
    }

    public void QuitPopUp(System.Object sender)
    {
        QuitAction();
    }
}
