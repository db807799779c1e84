using UnityEngine;

public class SingleTouch : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // This is a global input setting. It applies to the whole app, not just this object, and
        // stays off until something turns it back on.
        Input.multiTouchEnabled = false;
    }
}
