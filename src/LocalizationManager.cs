using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Translates keys through the table shipped as Content/Localization.json.
/// </summary>
public class LocalizationManager
{
    private const string TableFileName = "Localization.json";

    private static LocalizationManager _instance = new LocalizationManager();

    private Dictionary<string, string> _table;

    public static LocalizationManager Instance
    {
        get { return _instance; }
    }

    private Dictionary<string, string> Table
    {
        get
        {
            if (_table == null)
                _table = FileManager.Instance.GetJSONObject<Dictionary<string, string>>(TableFileName) ?? new Dictionary<string, string>();
            return _table;
        }
    }

    /// <summary>
    /// A key not in the table comes back unchanged. In such a text, each "$key" reference is
    /// replaced by its translation and each two-character "\n" marker becomes a line break.
    /// </summary>
    public string Localize(string key)
    {
        if (string.IsNullOrEmpty(key))
            return key;
        string text;
        if (Table.TryGetValue(key, out text))
            return text;
        return Regex.Replace(key, @"\$(\w+)", m => Localize(m.Groups[1].Value)).Replace("\\n", "\n");
    }

    public string Format(string key, params object[] args)
    {
        return string.Format(Localize(key), args);
    }

    /// <summary>
    /// A time span as its units, largest first ("1d 2h 5m 30s"); the seconds only when asked, or only
    /// the largest unit.
    /// </summary>
    public string LocalizeTime(TimeSpan span, bool showSeconds = true, bool largestUnitOnly = false)
    {
        var parts = new List<string>();
        if (span.Days > 0) parts.Add(span.Days + Localize("time_days"));
        if (span.Hours > 0) parts.Add(span.Hours + Localize("time_hours"));
        if (span.Minutes > 0) parts.Add(span.Minutes + Localize("time_minutes"));
        if (showSeconds && span.Seconds > 0 || parts.Count == 0) parts.Add(Math.Max(span.Seconds, 0) + Localize("time_seconds"));
        return largestUnitOnly ? parts[0] : string.Join(" ", parts);
    }

    /// <summary>
    /// The text with its first letter in capitals.
    /// </summary>
    public static string AutoCaps(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        return char.ToUpper(text[0]) + text.Substring(1);
    }
}
