/*
 * At start, sets sizeDelta width to the current rect width divided by MenuManager.ReScaleFactor,
 * keeping the height; for example, 300 at factor 1.5 becomes 200.
 */
using UnityEngine;

public class FitWidthOfUIElement : MonoBehaviour {

    private void Start()
    {
        var factor = MenuManager.ReScaleFactor;
        RectTransform rectTransform = (RectTransform)transform;

        Vector2 size = rectTransform.sizeDelta;

        rectTransform.sizeDelta = new Vector2(rectTransform.rect.width * (1f / factor), size.y);
    }
}
