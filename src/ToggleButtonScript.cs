using UnityEngine;

/// <summary>
/// A two-state toggle: shows its "on" or its "off" look.
/// </summary>
public class ToggleButtonScript : MonoBehaviour
{
    public GameObject OnState;
    public GameObject OffState;

    public void SetState(bool on)
    {
        OnState.SetActive(on);
        OffState.SetActive(!on);
    }
}
