/*
 * Configure reads the message's type and gift to choose which buttons show, and stores the message
 * and callback for the click handlers. Take and Accept close through ValidateAndClose, while
 * Delete and Decline close with no validation. Every handler calls Remove before closing.
 */
using UnityEngine.UI;

/// <summary>
/// Shows an inbox message. A gift is taken (credited), an invite accepted or declined, any other
/// message deleted; each of these removes the message from the inbox and calls onDelete.
/// </summary>
public class InboxMessagePopUp : PopUpGeneric
{
    public LocalizedTextField Title;
    public LocalizedTextField Body;
    public OfferDisplay Display;
    public Button TakeButton;
    public Button DeleteButton;
    public Button AcceptButton;
    public Button DeclineButton;

    MessageModel _message;
    CallbackHandler _onDelete;

    void Awake()
    {
        TakeButton.onClick.AddListener(OnTakeClicked);
        DeleteButton.onClick.AddListener(OnDeleteClicked);
        AcceptButton.onClick.AddListener(OnAcceptClicked);
        DeclineButton.onClick.AddListener(OnDeclineClicked);
    }

    public void Configure(MessageModel message, CallbackHandler onDelete)
    {
        _message = message;
        _onDelete = onDelete;
        Title.LocalizedText = message.Title;
        // Without params the body is a plain key. With params it is a format text whose {0},
        // {1}... take the params in order.
        if (message.Params == null)
            Body.LocalizedText = message.Body;
        else
            Body.text = LocalizationManager.Instance.Format(message.Body, message.Params);
        bool invite = message.MsgType == InboxMessageType.Invite;
        // An invite carrying a gift shows the gift display but no Take button, so only non-invite
        // messages can be taken.
        bool gift = !invite && message.Gift != null;
        Display.gameObject.SetActive(message.Gift != null);
        if (message.Gift != null)
            Display.InitWithGift(message.Gift, null);
        TakeButton.gameObject.SetActive(gift);
        // Delete appears only for messages that are neither an invite nor a gift.
        DeleteButton.gameObject.SetActive(!invite && !gift);
        AcceptButton.gameObject.SetActive(invite);
        DeclineButton.gameObject.SetActive(invite);
    }

    void OnTakeClicked()
    {
        // Gift is non-null here, since Take is shown only when the message has a gift.
        foreach (Valuable item in _message.Gift.Items)
            OfferManager.Instance.CreditValuable(item, false);
        Remove();
        ValidateAndClose();
    }

    void OnDeleteClicked()
    {
        Remove();
        CloseWithNoValidation(null);
    }

    void OnAcceptClicked()
    {
        bool isAlreadyFriend;
        InboxManager.Instance.ReplyToInvite(_message.Sender, true, out isAlreadyFriend);
        Remove();
        ValidateAndClose();
    }

    void OnDeclineClicked()
    {
        bool isAlreadyFriend;
        InboxManager.Instance.ReplyToInvite(_message.Sender, false, out isAlreadyFriend);
        Remove();
        CloseWithNoValidation(null);
    }

    /// <summary>
    /// onDelete first: the inbox menu removes the message itself and its item with it.
    /// </summary>
    void Remove()
    {
        if (_onDelete != null)
            _onDelete(this);
        InboxManager.Instance.DeleteMessage(_message);
    }
}
