/// <summary>
/// The local settings registry (ConfigRegistry.json under StreamingAssets): the boot data the server
/// would send.
/// </summary>
public class ConfigRegistry
{
    public class BootData
    {
        public VersionData version;
        public ConfigData config;
    }

    public class VersionData
    {
        public bool DeviceTransferEnabled;
        public bool IAPEnabled;
    }

    public class ConfigData
    {
        /// <summary>Seconds a server request may take.</summary>
        public float RequestsValidationTimeOut = 10f;
        public string GameServerUrl;
    }

    public BootData ServerBootData;
}
