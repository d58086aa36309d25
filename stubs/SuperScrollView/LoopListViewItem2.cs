// Stand-in for SuperScrollView (SuperScrollView): a list item and whether the list has initialized it.
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        public bool IsInitHandlerCalled;
    }
}
