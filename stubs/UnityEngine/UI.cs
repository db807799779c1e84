// Stand-in for the engine's UI components (UnityEngine.UI) and events (UnityEngine.Events).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            foreach (var call in _listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";

        public int fontSize = 14;
        public TextAnchor alignment;

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }

        /// <summary>Half the font size a character, on one line.</summary>
        public float preferredWidth
        {
            get { return text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
        }

        /// <summary>Lines of the text wrapped at the rect's width, 1.2 font sizes each.</summary>
        public float preferredHeight
        {
            get
            {
                // Unlike Unity, which wraps whole words by the font's glyph widths, this counts
                // characters: a width of 70 at size 14 gives 10 per line, so a 25-character line
                // takes 3 lines, or 50.4 high.
                int perLine = System.Math.Max(1, (int)(rectTransform.sizeDelta.x / (fontSize * 0.5f)));
                int lines = text.Split('\n').Sum(l => System.Math.Max(1, (l.Length + perLine - 1) / perLine));
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = Color.black;
    }

    public class Outline : Shadow { }
}
