// Stand-in for Energy Bar Toolkit (global EnergyBar): a bar holding its value between min and max.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueMin = 0;
    public int valueMax = 100;
    public int valueCurrent = 0;

    public void SetValueCurrent(int value)
    {
        valueCurrent = Mathf.Clamp(value, valueMin, valueMax);
    }
}
