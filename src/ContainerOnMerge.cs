/*
 * Merge-grid slot whose lock visual is a sibling object created under the slot's parent. OnLocked
 * hides that object, and OnUnlocked aligns it to the slot and shows it; OnUnlocked may also flash
 * an empty-turret tip.
 */
using UnityEngine;
using DG.Tweening;

public class ContainerOnMerge : CubeContainer
{
    private void Awake()
    {
        lockObject = Instantiate(Resources.Load<GameObject>(GameSettings.RES_MERGE_LOCK), transform.parent);
    }

    protected override void OnLocked()
    {
        lockObject.gameObject.SetActive(false);
    }

    protected override void OnUnlocked()
    {
        lockObject.transform.localPosition = transform.localPosition;
        lockObject.transform.localRotation = transform.localRotation;
        lockObject.gameObject.SetActive(true);

        if(DLSingleton<GameManager>.Instance.CubeManager != null)
        {
            int unlockContainerIndex = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE;
            int currentContainerIndex = DLSingleton<GameManager>.Instance.CubeManager.ContainerIndexOnMerge(this);
            // The tip appears only on the slot just before the saved unlock index, for example
            // when the saved value is 3 and this slot's index is 2. It is destroyed after 4 s.
            if (unlockContainerIndex == currentContainerIndex + 1)
            {
                GameObject emptyTip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_EMPTY_TURRET), transform);
                emptyTip.transform.localPosition = new Vector3(0, 1, 0);
                DOVirtual.DelayedCall(4, () =>
                {
                    Destroy(emptyTip);
                }, false);
            }
        }
    }
}
