// Stand-in for TextMeshPro: the text component and input field the minimap names, and the enums it sets.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Bold = 1 }
    public enum TextAlignmentOptions { Center = 514 }

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; }
        public float fontSize { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; }
        public float outlineWidth { get; set; }
        public Color32 outlineColor { get; set; }
    }

    public class TMP_InputField : MonoBehaviour { }
}
