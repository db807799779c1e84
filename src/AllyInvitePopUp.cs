using UnityEngine.UI;

/// <summary>
/// Shows a player found by code and asks whether to invite them as an ally. Accept hands the popup
/// itself to onAccept, which closes it.
/// </summary>
public class AllyInvitePopUp : PopUpGeneric
{
    public LocalizedTextField Title;
    public LocalizedTextField Body;
    public Button AcceptButton;
    public Button DeclineButton;

    CallbackHandler _onAccept;
    CallbackHandler _onDecline;
    bool _declineCloses;

    void Awake()
    {
        AcceptButton.onClick.AddListener(OnAcceptClicked);
        DeclineButton.onClick.AddListener(OnDeclineClicked);
    }

    /// <param name="bodyKey">A text in which {0} is the ally's nickname.</param>
    public void Configure(CallbackHandler onAccept, CallbackHandler onDecline, bool declineCloses, string titleKey, string bodyKey, Ally ally)
    {
        _onAccept = onAccept;
        _onDecline = onDecline;
        _declineCloses = declineCloses;
        Title.LocalizedText = titleKey;
        Body.text = LocalizationManager.Instance.Format(bodyKey, LocalizationManager.AutoCaps(ally.nickname));
    }

    void OnAcceptClicked()
    {
        OnPopUpValidated();
        _onAccept(this);
    }

    void OnDeclineClicked()
    {
        _onDecline(this);
        if (_declineCloses)
        {
            CloseWithNoValidation(null);
        }
    }
}
