using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen image over the UI that flashes or fades the screen by changing its colour.
/// </summary>
public class ScreenFading : MonoBehaviour
{
    public void FadeFromTo(Color from, Color to, float duration)
    {
        Image image = GetComponent<Image>();
        DOTween.Complete(image);
        image.color = from;
        image.DOColor(to, duration);
    }
}
