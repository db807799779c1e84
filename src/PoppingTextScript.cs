using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popping label: shows its colour, and blinks when asked.
/// </summary>
public class PoppingTextScript : MonoBehaviour
{
    private const float BlinkPeriod = 0.2f;

    private Color _color;
    private bool _blink;

    public void SetColor(Color color, bool blink)
    {
        _color = color;
        _blink = blink;
        GetComponent<Text>().color = color;
    }

    /// <summary>
    /// A blinking label is faded to a third for every other half period.
    /// </summary>
    void Update()
    {
        if (_blink)
        {
            bool faded = (int)(Time.time * 2 / BlinkPeriod) % 2 == 1;
            GetComponent<Text>().color = new Color(_color.r, _color.g, _color.b, faded ? _color.a / 3 : _color.a);
        }
    }
}
