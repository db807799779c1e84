using UnityEngine;

/// <summary>
/// Shows one menu at a time, loaded from prefab "Menus/&lt;name&gt;".
/// </summary>
public class MenuManager
{
    public enum EMenuAnimation
    {
        OLDLEFTNEWUP
    }

    /// <summary>The screen size the UI is laid out for.</summary>
    private const float ReferenceWidth = 1080f;
    private const float ReferenceHeight = 1920f;

    private static MenuManager _instance = new MenuManager();

    public static MenuManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The UI's scale against its reference size on this screen.
    /// </summary>
    public static float ReScaleFactor
    {
        get { return Mathf.Min(Screen.width / ReferenceWidth, Screen.height / ReferenceHeight); }
    }

    public MenuScript CurrentMenu { get; private set; }

    /// <summary>
    /// Replaces the current menu by the named one; nothing changes when no such menu exists.
    /// </summary>
    public void ShowMenu(string menuName, EMenuAnimation animation)
    {
        GameObject prefab = Resources.Load<GameObject>("Menus/" + menuName);
        if (prefab == null)
        {
            Debug.LogWarning("Unknown menu: " + menuName);
            return;
        }
        if (CurrentMenu != null)
            Object.Destroy(CurrentMenu.gameObject);
        CurrentMenu = Object.Instantiate(prefab).GetComponent<MenuScript>();
    }
}
