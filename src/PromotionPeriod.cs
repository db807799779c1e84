using System;

/// <summary>
/// A time during which a promotion runs, from Start (included) to End (excluded), with what it
/// shows: a daily news line, and on an offer an annotation and a tag.
/// </summary>
public class PromotionPeriod
{
    public DateTime Start;
    public DateTime End;

    /// <summary>
    /// True when the promotion has its line ("$&lt;id&gt;_news") in the daily news.
    /// </summary>
    public bool DailyNews;

    /// <summary>
    /// Localization key shown on the offer card; a leading "_" shows it struck through.
    /// </summary>
    public string annotation;

    /// <summary>
    /// "gold" or empty for the default tab, "red" for the red tab, else a content image path.
    /// </summary>
    public string tagImage;

    /// <summary>
    /// Localization key of the tag's text.
    /// </summary>
    public string tagText;
}
