using UnityEngine.UI;

/// <summary>
/// A text that shows the translation of the key it is given; a text that is no key shows as is.
/// </summary>
public class LocalizedTextField : Text
{
    public string LocalizedText
    {
        set { text = LocalizationManager.Instance.Localize(value); }
    }
}
