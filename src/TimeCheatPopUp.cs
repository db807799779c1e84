using System;
using UnityEngine.UI;

/// <summary>
/// Tells the player the device clock is wrong and shows the server's time.
/// </summary>
public class TimeCheatPopUp : PopUpGeneric
{
    public Text RefTime;
    public Button OkButton;

    void Awake()
    {
        OkButton.onClick.AddListener(ValidateAndClose);
    }

    public void SetRefTime(DateTime serverTime)
    {
        RefTime.text = serverTime.ToString("yyyy-MM-dd HH:mm");
    }
}
