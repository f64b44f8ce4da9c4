// Stand-in for TextMesh Pro (TMPro): texts that hold what they show; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProFont : Object
    {
    }

    public class TMP_Text : Graphic
    {
        public string text = string.Empty;
        public float fontSize = 36;
        public float characterSpacing;
        public TextMeshProFont font;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
