// Stand-in for LeTai Translucent Image (LeTai.Asset.TranslucentImage): the camera's blur source, holding its strength.
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImageSource : MonoBehaviour
    {
        public float Strength;
    }
}
