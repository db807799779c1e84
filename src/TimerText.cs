using System;
using UnityEngine.UI;

/// <summary>
/// A text counting down to its reference date, refreshed each frame; zero once it has passed.
/// </summary>
public class TimerText : Text
{
    public DateTime ReferenceDate { get; set; }

    void Update()
    {
        TimeSpan left = ReferenceDate - DateTime.Now;
        text = LocalizationManager.Instance.LocalizeTime(left > TimeSpan.Zero ? left : TimeSpan.Zero);
    }
}
