// Stand-in for I2 Localization (I2.Loc): the Localize component, holding its term.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term;
    }
}
