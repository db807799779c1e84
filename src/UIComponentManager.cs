using UnityEngine;

/// <summary>
/// The scene object that gives access to the game's main UI parts.
/// </summary>
public class UIComponentManager : MonoBehaviour
{
    private static UIComponentManager _instance;

    public MazeScript MazeScript;

    /// <summary>
    /// Full-screen flash over the UI.
    /// </summary>
    public ScreenFading AddFading;

    /// <summary>
    /// Where the loot labels pop in the menus.
    /// </summary>
    public GameObject PoppingTextMenuZone;

    public static UIComponentManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }
}
