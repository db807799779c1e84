using System;
using System.Collections.Generic;

/// <summary>
/// A set of promotions: the periods of each, by promotion id.
/// </summary>
public class PromotionDefinition
{
    public Dictionary<string, List<PromotionPeriod>> Periods = new Dictionary<string, List<PromotionPeriod>>();

    /// <summary>
    /// The definition holding the promotion in the content file of definitions, or null.
    /// </summary>
    public static PromotionDefinition Find(string fileName, string promoId)
    {
        List<PromotionDefinition> definitions = FileManager.Instance.GetJSONObject<List<PromotionDefinition>>(fileName, mayBeMissing: true);
        return definitions == null ? null : definitions.Find(d => d.Periods.ContainsKey(promoId));
    }

    /// <summary>
    /// True while a period of the promotion runs.
    /// </summary>
    public bool IsActive(string promoId)
    {
        PromotionPeriod period = CurrentPeriod(promoId);
        return period != null && period.Start <= DateTime.Now;
    }

    /// <summary>
    /// The running period of the promotion, else its next one; null when none is left.
    /// </summary>
    public PromotionPeriod CurrentPeriod(string promoId)
    {
        List<PromotionPeriod> periods;
        if (!Periods.TryGetValue(promoId, out periods))
            return null;
        PromotionPeriod current = null;
        foreach (PromotionPeriod period in periods)
        {
            if (period.End > DateTime.Now && (current == null || period.Start < current.Start))
                current = period;
        }
        return current;
    }
}
