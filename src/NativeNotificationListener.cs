using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Listens for notification callbacks on iOS and Android.
/// 
/// Retains instance across scenes. Only ONE INSTANCE of this can exist in any game scene.
/// </summary>
public class NativeNotificationListener : MonoBehaviour {

    //ONLY ONE of these per application PER SCENE
    static bool _instanceFound;

    public bool debug = true;

    /// <summary>
    /// The static flag is passed by reference so RetainGameObject can see whether an instance
    /// already exists.
    /// </summary>
    void Awake() {
        NativeNotificationAgent.RetainGameObject(ref _instanceFound, gameObject, null);
    }


    /// <summary>
    /// The event is static, so it must be unsubscribed in OnDisable, or a disabled or destroyed
    /// listener would still be called.
    /// </summary>
    void OnEnable() {
        NativeNotificationAgent.OnNotificationClicked += OnNotificationClicked;
    }

    void OnDisable() {
        NativeNotificationAgent.OnNotificationClicked -= OnNotificationClicked;
    }

    /// <summary>
    /// Only reads the payload when debug is set.
    /// </summary>
    void OnNotificationClicked(Dictionary<string, string> notification) {
        if (debug) {

            //Debug!

            List<string> keyMap = new List<string>(notification.Keys);

            for (int i = 0; i < keyMap.Count; i++) {
                string key = keyMap[i];
                if (key == null) {
                    continue;
                }

                string value = notification[key];
            }
        }
    }
}
