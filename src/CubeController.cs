/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class CubeController : MonoBehaviour
{
    void Start()
    {
    }
    
    void Update()
    {
    }
}
