using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads popups from prefabs "PopUps/&lt;name&gt;", keeps them in a stack, opens each one when it is
/// ready, and removes and destroys it when it closes.
/// </summary>
public class PopUpManager
{
    public enum EPopUpAnimation
    {
        ScaleUp,
        ElasticFromBottom
    }

    private static PopUpManager _instance = new PopUpManager();

    private readonly List<PopUpGeneric> _popups = new List<PopUpGeneric>();
    // Popups that are open, or waiting only for their delay to end.
    private readonly List<PopUpGeneric> _opening = new List<PopUpGeneric>();

    public static PopUpManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Returns the new popup at once, before its Start runs, so the caller can configure it. It opens
    /// after the delay once it is ready; a popup made not ready opens when it reports ready.
    /// </summary>
    public PopUpGeneric PushPopup(string prefabName, float delay = 0f, EPopUpAnimation animation = EPopUpAnimation.ScaleUp)
    {
        GameObject prefab = Resources.Load<GameObject>("PopUps/" + prefabName);
        if (prefab == null)
        {
            Debug.LogError("PopUp prefab not found: " + prefabName);
            return null;
        }
        PopUpGeneric popup = Object.Instantiate(prefab).GetComponent<PopUpGeneric>();
        popup.PopUpClosed += OnPopUpClosed;
        _popups.Add(popup);
        if (delay > 0f)
            popup.StartCoroutine(OpenAfterDelay(popup, delay));
        else
            _opening.Add(popup);
        if (popup.IsReady)
            OnIsReady(popup);
        return popup;
    }

    IEnumerator OpenAfterDelay(PopUpGeneric popup, float delay)
    {
        while (delay > 0f)
        {
            yield return null;
            delay -= Time.deltaTime;
        }
        _opening.Add(popup);
        if (popup.IsReady)
            OnIsReady(popup);
    }

    /// <summary>
    /// Opens the popup if its delay is over; otherwise it opens when the delay ends.
    /// </summary>
    public void OnIsReady(PopUpGeneric popup)
    {
        if (!_opening.Remove(popup))
            return;
        popup.OnPopUpOpened();
        popup.OnPopUpAnimationEnded();
    }

    private void OnPopUpClosed(object sender)
    {
        PopUpGeneric popup = (PopUpGeneric)sender;
        _popups.Remove(popup);
        _opening.Remove(popup);
        Object.Destroy(popup.gameObject);
    }

    /// <summary>
    /// Closes the popup without validation; a null or already closed popup is ignored.
    /// </summary>
    public void ClosePopup(PopUpGeneric popup)
    {
        if (popup == null)
            return;
        popup.CloseWithNoValidation(null);
    }

    public MessagePopUp ShowMessage(string title, string body, string button = "ok_button", float delay = 0f, EPopUpAnimation animation = EPopUpAnimation.ScaleUp)
    {
        MessagePopUp popup = PushPopup("MessagePopUp", delay, animation) as MessagePopUp;
        popup.Configure(title, body, button);
        return popup;
    }

    /// <summary>
    /// Pushes the offer popup configured with the offer; shopCategory tags its analytics.
    /// </summary>
    public OfferPopUp ShowOffer(Offer offer, EPopUpAnimation animation, float delay, string shopCategory)
    {
        OfferPopUp popup = PushPopup("OfferPopUp", delay, animation) as OfferPopUp;
        return popup.Configure(offer, shopCategory);
    }

    /// <summary>
    /// Asks whether the player wants the diamonds or gold missing for the needed valuable. Yes opens
    /// the shop's first offer of that currency giving at least what is missing; once it is bought,
    /// the needed valuable is spent and onValidated called. Otherwise (no, no such offer, the
    /// purchase not made) onDeclined is called.
    /// </summary>
    public void RequestForValuable(string title, string body, Valuable needed, string reason,
        PopUpGeneric.CallbackHandler onValidated, PopUpGeneric.CallbackHandler onDeclined)
    {
        PlayerProgression progression = ProgressionManager.Instance.PlayerProgression;
        long missing = needed.Amount - (needed.ItemType == ValuableType.Diamond ? progression.Gems : progression.Coins);
        Offer pack = OfferManager.Instance.GetOffers().Find(o => o.Items.Count == 1 && o.Items[0].ItemType == needed.ItemType && o.Items[0].Amount >= missing);
        ShowQuestionPopUp(title, body, "yes_button", "no_button", sender =>
        {
            if (pack == null)
            {
                onDeclined(sender);
                return;
            }
            bool bought = false;
            OfferPopUp popup = ShowOffer(pack, EPopUpAnimation.ScaleUp, 0f, reason);
            popup.PopUpValidated += validated => bought = true;
            popup.PopUpClosed += closed =>
            {
                if (!bought || !OfferManager.Instance.HasValuable(needed))
                {
                    onDeclined(closed);
                    return;
                }
                if (needed.ItemType == ValuableType.Diamond)
                    ProgressionManager.Instance.SpendDiamonds(needed.Amount, reason);
                else
                    ProgressionManager.Instance.SpendCoins(needed.Amount, reason);
                onValidated(closed);
            };
        }, onDeclined, EPopUpAnimation.ScaleUp, 0f);
    }

    public void ShowQuestionPopUp(string title, string body, string yesButton, string noButton,
        PopUpGeneric.CallbackHandler onYes, PopUpGeneric.CallbackHandler onNo, EPopUpAnimation animation, float delay)
    {
        QuestionPopUp popup = PushPopup("QuestionPopUp", delay, animation) as QuestionPopUp;
        popup.Configure(title, body, yesButton, noButton, onYes, onNo);
    }
}
