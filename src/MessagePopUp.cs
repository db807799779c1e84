using UnityEngine.UI;

/// <summary>
/// A popup showing a title, a text and one button that closes it. Title, text and button may be
/// localization keys or finished text.
/// </summary>
public class MessagePopUp : PopUpGeneric
{
    public LocalizedTextField Title;
    public LocalizedTextField Body;
    public Button OkButton;
    public LocalizedTextField OkButtonLabel;

    void Awake()
    {
        OkButton.onClick.AddListener(ValidateAndClose);
    }

    public void Configure(string title, string body, string button)
    {
        Title.LocalizedText = title;
        Body.LocalizedText = body;
        OkButtonLabel.LocalizedText = button;
    }
}
