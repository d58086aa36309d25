// Stand-in for Super Text Mesh (global namespace): a text component holding its text and colour.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}
