/// <summary>
/// The user's settings, saved to a file in persistent data and read back on the next start.
/// </summary>
public class UserSettings
{
    public class Settings
    {
        public bool ReverseSwipeY;
        public bool ReverseSwipeX;
        public bool MusicActive = true;
        public bool SfxActive = true;
    }

    private const string FileName = "UserSettings.json";

    private static UserSettings _instance = new UserSettings();

    private Settings _settings;

    public static UserSettings Instance
    {
        get { return _instance; }
    }

    public Settings CurrentSettings
    {
        get
        {
            if (_settings == null)
                _settings = FileManager.Instance.GetJSONObject<Settings>(FileName, content: false, mayBeMissing: true) ?? new Settings();
            return _settings;
        }
    }

    public void SaveSettings()
    {
        FileManager.Instance.SaveJSONObject(FileName, CurrentSettings);
    }
}
