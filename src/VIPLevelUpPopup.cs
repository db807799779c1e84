using UnityEngine.UI;

/// <summary>
/// Popup telling the player's new VIP level; its button validates and closes it.
/// </summary>
public class VIPLevelUpPopup : PopUpGeneric
{
    public Text Level;
    public Button OkButton;

    void Awake()
    {
        OkButton.onClick.AddListener(ValidateAndClose);
    }

    public void InitializeText(int previousVipLevel)
    {
        Level.text = LocalizationManager.Instance.Format("vippopup_levelup", previousVipLevel, ProgressionManager.Instance.PlayerData.CurrentVIPLevel);
    }
}
