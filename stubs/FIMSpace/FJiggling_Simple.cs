// Stand-in for FIMSpace Jiggling (FIMSpace.Jiggling): the jiggle settings (no animation).
using UnityEngine;

namespace FIMSpace.Jiggling
{
    public class FJiggling_Simple : MonoBehaviour
    {
        public float JiggleTiltValue = 1f;
        public float JiggleFrequency = 1f;
        public float JiggleDecelerate = 1f;
        public float ConstantJiggleValue = 0f;
        public Vector3 RotationAxesMultiplier = Vector3.one;
        public Vector3 ScaleAxesMultiplier = Vector3.one;

        public void StartJiggle() { }
    }
}
