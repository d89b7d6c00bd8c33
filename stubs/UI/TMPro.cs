// Stand-in for TextMesh Pro (TMPro): TMP_Text with its UI (TextMeshProUGUI) and 3D (TextMeshPro) forms.
// Nothing is drawn; the text, colour (Graphic.color), font size and visible character count are held.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public float fontSize = 36;
        public int maxVisibleCharacters = 99999;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
