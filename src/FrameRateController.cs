using UnityEngine;

/// <summary>
/// Runs the game at a low frame rate to save battery, and at the full rate while something moves:
/// whatever starts an animation declares how long it lasts.
/// </summary>
public class FrameRateController : MonoBehaviour
{
    public const int IdleFrameRate = 30;
    public const int ActiveFrameRate = 60;

    private static FrameRateController _instance;

    public static FrameRateController Instance { get { return _instance; } }

    private float _activeUntil;

    void Awake()
    {
        _instance = this;
        Application.targetFrameRate = IdleFrameRate;
    }

    /// <summary>
    /// Keeps the full frame rate for at least the given seconds from now.
    /// </summary>
    public void DeclareActivity(float seconds = 2f)
    {
        _activeUntil = Mathf.Max(_activeUntil, Time.time + seconds);
        Application.targetFrameRate = ActiveFrameRate;
    }

    void Update()
    {
        if (Time.time >= _activeUntil)
        {
            Application.targetFrameRate = IdleFrameRate;
        }
    }
}
