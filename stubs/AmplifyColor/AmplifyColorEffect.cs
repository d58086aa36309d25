// Stand-in for Amplify Color (global AmplifyColorEffect): the camera colour effect, only switched on and off.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}
