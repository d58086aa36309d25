/*
 * Turret slot that shows a lock child while locked. Once unlocked, it keeps an empty-turret tip
 * present exactly while the slot holds no cube.
 */
using UnityEngine;

public class ContainerOnTurret : CubeContainer
{
    private GameObject emptyTip;

    private void Awake()
    {
        lockObject = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TURRET_LOCK), transform);
    }

    protected override void OnLocked()
    {
        // The lock is a child of the slot, so these values are relative to the slot.
        lockObject.transform.localPosition = new Vector3(0, -1.3f, 0);
        lockObject.transform.localScale = Vector3.one * 0.85f;
        lockObject.transform.localRotation = Quaternion.identity;
        lockObject.gameObject.SetActive(true);
    }

    protected override void OnUnlocked()
    {
        // The tip is created only if none exists yet and the slot is empty.
        if (!emptyTip && null == Cube)
        {
            emptyTip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_EMPTY_TURRET), transform);
            emptyTip.transform.localPosition = new Vector3(0, 1, 0);
        }
        lockObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Assigning null creates the tip if it is missing, and assigning a cube destroys it, so the
    /// tip follows occupancy whether the slot is locked or not.
    /// </summary>
    public override Cube Cube { get => cube;
        set
        {
            cube = value;
            if(null == value)
            {
                if (!emptyTip)
                {
                    emptyTip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_EMPTY_TURRET), transform);
                    emptyTip.transform.localPosition = new Vector3(0, 1, 0);
                }
            }
            else if (emptyTip)
            {
                Destroy(emptyTip);
                emptyTip = null;
            }
        }
    }
}
