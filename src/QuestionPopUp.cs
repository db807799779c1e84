using UnityEngine.UI;

/// <summary>
/// A popup asking a question: yes validates and closes it, no closes it without validation; each
/// calls its callback with the popup.
/// </summary>
public class QuestionPopUp : PopUpGeneric
{
    public LocalizedTextField Title;
    public LocalizedTextField Body;
    public Button YesButton;
    public Button NoButton;
    public LocalizedTextField YesButtonLabel;
    public LocalizedTextField NoButtonLabel;

    void Awake()
    {
        YesButton.onClick.AddListener(ValidateAndClose);
        NoButton.onClick.AddListener(() => { CloseWithNoValidation(null); });
    }

    public void Configure(string title, string body, string yesButton, string noButton, CallbackHandler onYes, CallbackHandler onNo)
    {
        Title.LocalizedText = title;
        Body.LocalizedText = body;
        YesButtonLabel.LocalizedText = yesButton;
        NoButtonLabel.LocalizedText = noButton;
        if (onYes != null)
            PopUpValidated += onYes;
        if (onNo != null)
            PopUpDeclined += onNo;
    }
}
