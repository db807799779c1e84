using System.Collections.Generic;

/// <summary>
/// Items (and VIP points) given to the player: in an inbox message or as a promotional gift.
/// </summary>
public class Gift
{
	public List<Valuable> Items = new List<Valuable>();

	public int VIPPoints;

	/// <summary>
	/// The promotion the gift comes from, or empty.
	/// </summary>
	public string PromoId;

	/// <summary>
	/// A gift from a promotion can be claimed only while the promotion runs; other gifts always.
	/// </summary>
	public bool CanClaim()
	{
		if (string.IsNullOrEmpty(PromoId))
		{
			return true;
		}
		PromotionDefinition promotion = OfferManager.Instance.GetPromotion(PromoId);
		return promotion != null && promotion.IsActive(PromoId);
	}
}
