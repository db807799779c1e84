/// <summary>
/// A gift given by the game (a promotion or a redeemed code), shown by PromotionalGiftPopUp.
/// </summary>
public class PromotionalGiftModel
{
	public Gift gift;
}
