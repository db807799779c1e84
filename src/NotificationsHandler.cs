/*
 * Keeps one instance alive across scenes that turns notification taps into deep-link navigation.
 * Push taps come from the Google Cloud Messaging plugin with object payloads that are converted to
 * strings. Local taps arrive as string payloads while the instance is enabled. Start also
 * registers the device with GCM and stores the returned token in a static field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;


public class NotificationsHandler : MonoBehaviour
{
    static NotificationsHandler _instance = null;
    public bool ApplicationIsInBackGround = false;

    public static string DeviceGCMToken;

    /// <summary>
    /// Binds to a native function linked into the app itself ("__Internal"); the returned string is
    /// marshalled as an ANSI pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.LPStr)]
    [DllImport("__Internal")]
    private static extern string ResetGameBadges(string data);

    public void ResetBadgesOnIcon()
    { }

    /// <summary>
    /// Static, so the push-launch handler is subscribed once per process rather than once per
    /// instance.
    /// </summary>
    static bool _registered = false;

    void Awake()
    {
        if (!_registered)
        {
            _registered = true;
            Debug.Log("Resgistered for notifs read");
            GoogleCloudMessageService.ActionGCMPushLaunched += OnNotificationClicked;
        }

        // The first instance survives scene loads; any later one destroys its own game object.
        if (_instance == null)
        {
            ApplicationIsInBackGround = false;
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnNotificationClicked(string message, Dictionary<string, object> payload)
    {
        // Values that are not strings become null in the converted payload.
        OnNotificationReceived(payload.ToDictionary(entry => entry.Key, entry => entry.Value as string));
    }

    public static NotificationsHandler Instance
    {
        get { return _instance; }
    }


    public void AuthorizeNotifications()
    {
    }

    void ReceivedDeviceGCMToken(GP_GCM_RegistrationResult obj)
    {
        if (obj.IsSucceeded)
        {
            // Unsubscribes only on success; a failed result is logged and the handler stays
            // attached.
            GoogleCloudMessageService.ActionCMDRegistrationResult -= ReceivedDeviceGCMToken;
            DeviceGCMToken = obj.RegistrationDeviceId;
        }
        else
        {
            Debug.Log("Failed register with GCM :: code = " + obj.Response + " and messages :: " + obj.Message);
        }
    }



    void OnEnable()
    {
        NativeNotificationAgent.OnNotificationClicked += OnNotificationReceived;
    }
    void OnDisable()
    {
        NativeNotificationAgent.OnNotificationClicked -= OnNotificationReceived;
    }
    // Use this for initialization
    void Start()
    {
        GoogleCloudMessageService.Instance.RgisterDevice("YOUR_GCM_SENDER_ID");
        GoogleCloudMessageService.ActionCMDRegistrationResult += ReceivedDeviceGCMToken;

    }

    private void OnNotifReceived(string arg1, Dictionary<string, object> arg2)
    {

    }

    private void CheckReceivedLocalNotifications()
    {

    }

    void OnNotificationReceived(Dictionary<string, string> payload)
    {
        // Only a "dl" entry is acted on, and its value goes to the deep-link manager.
        if (payload.ContainsKey("dl"))
            DeepLinkManager.Instance.TravelTo(payload["dl"], MenuManager.EMenuAnimation.OLDLEFTNEWUP);
        else
            Debug.LogWarning("Received data from local notif and not a DL");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        ApplicationIsInBackGround = pauseStatus;

        // On resume, subscribes the push handler if that has not happened yet.
        if (!ApplicationIsInBackGround && !_registered)
        {
            _registered = true;
            GoogleCloudMessageService.ActionGCMPushLaunched += OnNotificationClicked;
        }
            
    }
}
