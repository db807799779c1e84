// Stand-in for the native notifications plug-in: it keeps one listener object alive across
// scenes and tells of notification clicks, which the host raises with RaiseNotificationClicked.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeNotificationAgent
{
    static GameObject _retained;

    public static event Action<Dictionary<string, string>> OnNotificationClicked;

    /// <summary>
    /// Keeps the first listener object and destroys later duplicates; instanceFound records that
    /// one is kept.
    /// </summary>
    public static void RetainGameObject(ref bool instanceFound, GameObject listener, string callbackName)
    {
        if (instanceFound && _retained != null)
        {
            UnityEngine.Object.Destroy(listener);
            return;
        }
        instanceFound = true;
        _retained = listener;
        UnityEngine.Object.DontDestroyOnLoad(listener);
    }

    /// <summary>Stand-in only: the host raises a notification click with its payload.</summary>
    public static void RaiseNotificationClicked(Dictionary<string, string> payload)
    {
        if (OnNotificationClicked != null) OnNotificationClicked(payload);
    }
}
