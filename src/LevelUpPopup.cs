using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup shown when the player reaches a new level; prefab "PopUps/LevelUpPopUp".
/// </summary>
public class LevelUpPopup : PopUpGeneric
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Button _okButton;

    void Start()
    {
        _okButton.onClick.AddListener(ValidateAndClose);
    }

    /// <summary>
    /// Shows the level the player has just reached.
    /// </summary>
    public void InitializeText()
    {
        _titleText.text = LocalizationManager.Instance.Localize("level_up_title");
        _levelText.text = LocalizationManager.Instance.Format("level_up_text", (int)ProgressionManager.Instance.PlayerProgression.XpLevel);
    }
}
