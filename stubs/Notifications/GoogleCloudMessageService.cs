// Stand-in for the Google Cloud Messaging plug-in: registering a device answers, on the next engine
// frame as the plug-in answers later, with a succeeded result and a device id it makes. The host
// raises a push launch with RaisePushLaunched.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleCloudMessageService : MonoBehaviour
{
    static GoogleCloudMessageService _instance;

    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult;
    public static event Action<string, Dictionary<string, object>> ActionGCMPushLaunched;

    string _pendingSender;

    public static GoogleCloudMessageService Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("GoogleCloudMessageService").AddComponent<GoogleCloudMessageService>();
            return _instance;
        }
    }

    public void RgisterDevice(string senderId)
    {
        _pendingSender = senderId;
    }

    void Update()
    {
        if (_pendingSender == null)
            return;
        var result = new GP_GCM_RegistrationResult
        {
            IsSucceeded = true,
            RegistrationDeviceId = "device-" + Guid.NewGuid().ToString("N"),
            Message = "registered for " + _pendingSender
        };
        _pendingSender = null;
        if (ActionCMDRegistrationResult != null) ActionCMDRegistrationResult(result);
    }

    /// <summary>Stand-in only: the host raises a push that launched the game, with its payload.</summary>
    public static void RaisePushLaunched(string message, Dictionary<string, object> payload)
    {
        if (ActionGCMPushLaunched != null) ActionGCMPushLaunched(message, payload);
    }
}
