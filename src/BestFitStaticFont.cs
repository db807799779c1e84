using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fits texts to their width by lowering their font size, down to MinFontSize at most.
/// </summary>
public static class BestFitStaticFont
{
    public const int MinFontSize = 10;

    public static void UpdateFontSizes(GameObject root)
    {
        foreach (Text text in root.GetComponentsInChildren<Text>())
            UpdateFontSize(text);
    }

    public static void UpdateFontSize(Text text)
    {
        while (text.fontSize > MinFontSize && text.preferredWidth > text.rectTransform.rect.width)
            text.fontSize--;
    }
}
