using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Centres a price number and its currency icon together, side by side, with Spacing between them.
/// </summary>
public class CenteredPriceDisplay : MonoBehaviour
{
    public const float Spacing = 8f;

    [SerializeField]
    Text _price;

    [SerializeField]
    Image _currencyIcon;

    public void UpdateLayout()
    {
        float priceWidth = _price.preferredWidth;
        float iconWidth = _currencyIcon.rectTransform.rect.width;
        float left = -(priceWidth + Spacing + iconWidth) / 2f;
        _price.rectTransform.anchoredPosition = new Vector2(left + priceWidth / 2f, _price.rectTransform.anchoredPosition.y);
        _currencyIcon.rectTransform.anchoredPosition = new Vector2(left + priceWidth + Spacing + iconWidth / 2f, _currencyIcon.rectTransform.anchoredPosition.y);
    }
}
