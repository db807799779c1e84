using UnityEngine;

/// <summary>
/// A quest or special item dropped in the maze.
/// </summary>
public class SpecialItemLootScript : MonoBehaviour
{
    public string ItemId { get; set; }

    /// <summary>
    /// Turns the item to face the maze camera.
    /// </summary>
    public void ForceCameraAlign()
    {
        transform.rotation = Utils.GetMazeCameraGameObject().transform.rotation;
    }
}
