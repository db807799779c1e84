/*
 * Opens the settings popup and passes it the maze's exit-dungeon handler, so the popup decides
 * which exit buttons appear.
 */
using UnityEngine;

//open the general menu
public class SettingButtonScript : MonoBehaviour
{
    public void OpenMenu()
    {
        var popup = PopUpManager.Instance.PushPopup("SettingsPopup", 0f, PopUpManager.EPopUpAnimation.ScaleUp) as SettingsPopupScript;
        popup.EnableExitDungeonButton(UIComponentManager.Instance.MazeScript.ExitDungeonClicked);
    }
}
