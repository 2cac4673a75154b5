// Stand-in for Unity's UI (namespace UnityEngine.UI): the widgets' state that the game's scripts read and
// write. Nothing is drawn; the start prints what the texts show.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float minValue, maxValue = 1;
        float current;
        /// <summary>Kept between minValue and maxValue.</summary>
        public float value { get { return Math.Clamp(current, minValue, Math.Max(minValue, maxValue)); } set { current = value; } }
    }

    public class Button : Behaviour
    {
        public Image image;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
        /// <summary>What the scene wires to the end of an edit.</summary>
        public Action<string> onEndEdit;
    }
}
