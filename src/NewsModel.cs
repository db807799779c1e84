using System;

/// <summary>
/// A news entry: title and caption keys (or promotions whose lines make the caption), cover image,
/// optional end date and a call to action following a link.
/// </summary>
public class NewsModel
{
    public string id;
    public string Title;
    public string Caption;

    /// <summary>
    /// Colour of the caption's outline, "#RRGGBB" or "#RRGGBBAA".
    /// </summary>
    public string captionStrokeColor;

    public bool showTimer;

    /// <summary>
    /// When the news ends; none when null.
    /// </summary>
    public DateTime? EndDate;

    /// <summary>
    /// Content image path of the cover.
    /// </summary>
    public string CoverTexturePath;

    /// <summary>
    /// Promotion ids separated by spaces, commas or semicolons.
    /// </summary>
    public string PromoId;

    public string link;
    public string callToAction;

    /// <summary>
    /// The end date, or DateTime.MaxValue when the news has none.
    /// </summary>
    public DateTime GetEndDateTime(DateTime now)
    {
        return EndDate ?? DateTime.MaxValue;
    }
}
