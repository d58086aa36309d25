using UnityEngine;

/// <summary>
/// A board cell that holds at most one cube. Each set of Locked calls OnLocked or OnUnlocked, even
/// when the value does not change, since the board sets every cell on load and on each unlock.
/// </summary>
public abstract class CubeContainer : MonoBehaviour
{
    protected GameObject lockObject;
    protected Cube cube;
    private bool locked;

    public bool Locked
    {
        get { return locked; }
        set
        {
            locked = value;
            if (locked)
                OnLocked();
            else
                OnUnlocked();
        }
    }

    public virtual Cube Cube
    {
        get { return cube; }
        set { cube = value; }
    }

    protected abstract void OnLocked();

    protected abstract void OnUnlocked();
}
