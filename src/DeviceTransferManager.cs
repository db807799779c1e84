/// <summary>
/// Lets the player move the game to another device, through its own screen.
/// </summary>
public class DeviceTransferManager
{
    private static DeviceTransferManager _instance = new DeviceTransferManager();

    public static DeviceTransferManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Opens the device transfer screen, then calls onLaunched when given.
    /// </summary>
    public void LaunchFeature(Utils.CallbackHandler onLaunched)
    {
        MenuManager.Instance.ShowMenu("DeviceTransferMenu", MenuManager.EMenuAnimation.OLDLEFTNEWUP);
        if (onLaunched != null)
            onLaunched(this);
    }
}
