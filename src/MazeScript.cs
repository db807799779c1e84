using UnityEngine;

/// <summary>
/// The dungeon the player is running.
/// </summary>
public class MazeScript : MonoBehaviour
{
    /// <summary>
    /// Ends the dungeon run: the maze goes and the game travels to the campaign menu.
    /// </summary>
    public void ExitDungeonClicked(object sender)
    {
        Destroy(gameObject);
        DeepLinkManager.Instance.TravelTo("CampaignMenu", MenuManager.EMenuAnimation.OLDLEFTNEWUP);
    }
}
