using UnityEngine;

/// <summary>
/// The arena fight: its object is shown while a fight runs.
/// </summary>
public class ArenaScript : MonoBehaviour
{
    private static ArenaScript _instance;

    public static ArenaScript Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
    }

    public bool IsActive
    {
        get { return gameObject.activeInHierarchy; }
    }
}
