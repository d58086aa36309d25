// Stand-in for TextMesh Pro (TMPro): 3D and UI text components holding their text (UI text: colour and rectTransform from Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
    }
}
