// Stand-in for the TextMesh Pro package (TMPro), which cannot be had here: only the members that the
// game's scripts call.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TextMeshPro : Component
    {
        public string text;
        public TextAlignmentOptions alignment;
        public float fontSize;
        public Color color = new Color(1f, 1f, 1f);
        internal override string Draw() => $"text \"{text}\" size {fontSize} colour {color}";
    }
}
