using UnityEngine;

/// <summary>
/// Helpers shared by the game's scripts.
/// </summary>
public static class Utils
{
    public delegate void CallbackHandler(object sender);

    /// <summary>
    /// URL prefix of the persistent data folder, for WWW.
    /// </summary>
    public static string PersistentDataUrl
    {
        get { return "file://" + Application.persistentDataPath; }
    }

    /// <summary>
    /// URL prefix of the streaming assets folder, for WWW.
    /// </summary>
    public static string StreamingAssetsUrl
    {
        get { return "file://" + Application.streamingAssetsPath; }
    }

    /// <summary>
    /// The T on the descendant of root (inactive ones too) named childName, or null.
    /// </summary>
    public static T FindComponent<T>(GameObject root, string childName) where T : Component
    {
        foreach (T component in root.GetComponentsInChildren<T>(true))
        {
            if (component.name == childName)
                return component;
        }
        return null;
    }

    /// <summary>
    /// Moves child under newParent keeping its own size (local scale), at the given local position.
    /// </summary>
    public static void KeepSizeButChangeParent(Transform child, Transform newParent, Vector3 position = default(Vector3))
    {
        child.SetParent(newParent, false);
        child.localPosition = position;
    }

    /// <summary>
    /// Reads a server answer (SecureValues as plain values).
    /// </summary>
    public static T FromServerJson<T>(string json)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, new SecureValueConverter<int>(), new SecureValueConverter<float>(),
            new SecureValueConverter<string>(), new SecureValueConverter<long>());
    }

    /// <summary>
    /// The platform the game runs on, as the server knows it: the game is built for Android here.
    /// </summary>
    public static string GetCurrentPlateform()
    {
        return "Android";
    }

    /// <summary>
    /// Lets the buttons under root (inactive ones too) take taps, or not.
    /// </summary>
    public static void SetInputEventsEnables(GameObject root, bool enable)
    {
        foreach (UnityEngine.UI.Selectable selectable in root.GetComponentsInChildren<UnityEngine.UI.Selectable>(true))
            selectable.interactable = enable;
    }

    /// <summary>
    /// Starts the game over: the progression and the inbox load again, as at boot. (Only the
    /// server's reset answer calls it, with both flags set.)
    /// </summary>
    public static void ProceedToGameReboot(bool unusedReset, bool unusedFlag)
    {
        ProgressionManager.Instance.LoadContent();
        InboxManager.Instance.LoadContent();
    }

    /// <summary>
    /// The camera that films the maze: the scene object "MazeCamera".
    /// </summary>
    public static GameObject GetMazeCameraGameObject()
    {
        return GameObject.Find("MazeCamera");
    }

    public static Camera GetMazeCamera()
    {
        return GetMazeCameraGameObject().GetComponent<Camera>();
    }

    /// <summary>
    /// Loot labels pop over the HUD while it is shown, else in the menu zone.
    /// </summary>
    public static GameObject GetCurrentPoppingTextZone()
    {
        if (InGameHudView.Instance != null && InGameHudView.Instance.gameObject.activeInHierarchy)
            return InGameHudView.Instance.PoppingTextZone;
        return UIComponentManager.Instance.PoppingTextMenuZone;
    }

    /// <summary>
    /// A new object from the prefab at Resources/&lt;name&gt;.
    /// </summary>
    public static GameObject InstantiatePrefab(string name)
    {
        return Object.Instantiate(Resources.Load<GameObject>(name));
    }

    /// <summary>
    /// A colour from "#RRGGBB" or "#RRGGBBAA" (the "#" may be left out).
    /// </summary>
    public static Color ParseColor(string text)
    {
        string hex = text.TrimStart('#');
        float[] c = new float[4] { 1f, 1f, 1f, 1f };
        for (int i = 0; i < hex.Length / 2 && i < 4; i++)
            c[i] = System.Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f;
        return new Color(c[0], c[1], c[2], c[3]);
    }
}
