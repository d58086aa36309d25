/*
 * Drives the battle HUD from messenger events. A hit updates the enemy's life bar and shows a
 * pooled floating damage number. A new enemy gets a life bar that follows it, and a removed enemy
 * has that bar destroyed. Mission start and end show a banner that pops open, waits two seconds,
 * fades and destroys itself. The banners' delayed calls are tracked so that CleanAllItems can stop
 * them and clear every child of this object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIBattle : MonoBehaviour
{
    /// <summary>
    /// Holds only pending banner delayed calls: AddToTweenList removes each one when it completes,
    /// and CleanAllItems kills whatever is left.
    /// </summary>
    private System.Collections.Generic.List<Tween> tweenList = new System.Collections.Generic.List<Tween>();

    void Start()
    {

    }

    void OnEnable()
    {
        // Subscriptions are paired with OnDisable, so a disabled HUD receives no events.
        Messenger<Enemy, double, CubeSetting.ColorType, bool>.AddListener(DLEvents.UI_HIT_ENEMY, HitEnemy_Listener);
        Messenger<Enemy>.AddListener(DLEvents.UI_NEW_ENEMY, NewEnemy_Listener);
        Messenger<Enemy>.AddListener(DLEvents.UI_DELETE_ENEMY, DeleteEnemy_Listener);
        Messenger<int, bool>.AddListener(DLEvents.UI_START_MISSION, StartMission_Listener);
        Messenger<bool, bool>.AddListener(DLEvents.UI_END_MISSION, EndMission_Listener);

    }

    void OnDisable()
    {
        Messenger<Enemy, double, CubeSetting.ColorType, bool>.RemoveListener(DLEvents.UI_HIT_ENEMY, HitEnemy_Listener);
        Messenger<Enemy>.RemoveListener(DLEvents.UI_NEW_ENEMY, NewEnemy_Listener);
        Messenger<Enemy>.RemoveListener(DLEvents.UI_DELETE_ENEMY, DeleteEnemy_Listener);
        Messenger<int, bool>.RemoveListener(DLEvents.UI_START_MISSION, StartMission_Listener);
        Messenger<bool, bool>.RemoveListener(DLEvents.UI_END_MISSION, EndMission_Listener);
    }

    void HitEnemy_Listener(Enemy enemy, double hitValue, CubeSetting.ColorType colorType, bool isCritDamage)
    {
        if (null == enemy)
        {
            return;
        }
        // The life ratio is scaled to a percentage, and Convert.ToInt32 rounds it to the nearest
        // whole number rather than truncating it before it reaches the bar.
        double currentLifePercent = (enemy.CurrentLife / enemy.MaxLife) * 100.0f;
        // NewEnemy_Listener creates the bar hidden, so it first appears on the enemy's first hit.
        enemy.lifeBarContainer.lifeBar.gameObject.SetActive(true);
        enemy.lifeBarContainer.lifeBar.gameObject.GetComponent<EnergyBar>().SetValueCurrent(System.Convert.ToInt32(currentLifePercent));

        // The tip comes from the CacheController pool under the text tag and is handed back with
        // ReclaimInstance when its move ends, instead of being destroyed.
        GameObject tipGO = DLSingleton<CacheController>.Instance.InstantiatePrefab(Resources.Load<GameObject>(GameSettings.RES_TIP_DAMAGE), Vector3.zero, Quaternion.identity, this.transform, CacheController.CACHE_TAG_TEXT);
        TMPro.TextMeshProUGUI damageTip = tipGO.GetComponent<TMPro.TextMeshProUGUI>();
        damageTip.text = DLUtils.ConvertIntToString(hitValue, 2);
        damageTip.color = CubeSetting.ColorFromColorType(colorType);
        // The enemy's world position is converted into a point on the master canvas.
        damageTip.rectTransform.position = DLUtils.WorldToUIPoint(DoozyUI.UIManager.GetMasterCanvas(true).Canvas, enemy.transform);
        // Pops from 10% to 130% size over 0.8 seconds.
        damageTip.rectTransform.localScale = Vector3.one * 0.1f;
        damageTip.rectTransform.DOScale(1.3f, 0.8f).SetEase(Ease.OutElastic);
        // Drifts upward by 3 to 5 units and sideways by up to 2 units in either direction, so that
        // consecutive hits do not stack.
        Vector3 targetPosition = new Vector3(damageTip.rectTransform.position.x + Random.Range(-2f, 2f), damageTip.rectTransform.position.y + Random.Range(3f, 5f), damageTip.rectTransform.position.z);

        // The first Image under the tip, inactive ones included, serves as a frame that is shown
        // only for critical hits.
        UnityEngine.UI.Image frame = damageTip.transform.GetComponentInChildren<UnityEngine.UI.Image>(true);
        if (null != frame)
        {
            frame.gameObject.SetActive(isCritDamage);
        }
        // The 1.2 second move outlasts the 0.8 second scale, so finishing the move ends the tip's
        // life.
        damageTip.rectTransform.DOMove(targetPosition, 1.2f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            DLSingleton<CacheController>.Instance.ReclaimInstance(damageTip.gameObject);
        });
    }

    void NewEnemy_Listener(Enemy enemy)
    {
        // Spawned far off-screen at 1000,1000,1000 and assigned to follow the enemy's barPoint. It
        // starts full and hidden, and is stored on the enemy so that the hit and delete listeners
        // can find it.
        EnemyLifeBar lifeBar = Instantiate(Resources.Load<EnemyLifeBar>(GameSettings.RES_ENEMY_LIFE_BAR), new Vector3(1000, 1000, 1000), Quaternion.identity, this.transform);
        lifeBar.followObject = enemy.barPoint.gameObject;
        lifeBar.lifeBar.SetValueCurrent(lifeBar.lifeBar.valueMax);
        lifeBar.lifeBar.gameObject.SetActive(false);
        enemy.lifeBarContainer = lifeBar;
    }

    void DeleteEnemy_Listener(Enemy enemy)
    {
        Destroy(enemy.lifeBarContainer.gameObject);
    }

    void StartMission_Listener(int missionLevel, bool isBossMission)
    {
        GameObject tip;
        if (isBossMission)
        {
            tip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_START_MISSION_BOSS), this.transform);
            tip.transform.Find("Container").transform.Find("MissionText").GetComponent<SuperTextMesh>().text = "<j>BOSS!";
        }
        else
        {
            tip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_START_MISSION), this.transform);
            tip.transform.Find("Container").transform.Find("MissionLevel").GetComponent<SuperTextMesh>().text = missionLevel.ToString();
        }
        // Opens vertically from zero height over 0.5 seconds. SetUpdate(true) runs this tween on
        // unscaled time, so it still plays while Time.timeScale is 0.
        tip.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 0.0f, 1.0f);
        tip.GetComponent<RectTransform>().DOScaleY(1.0f, 0.5f).SetEase(Ease.OutBounce).SetUpdate(true);

        // The delayed call passes false for ignoreTimeScale, so the 2 second hold uses scaled
        // time, unlike the pop and the fade.
        AddToTweenList(DOVirtual.DelayedCall(2.0f, () =>
        {
            tip.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).SetUpdate(true).OnComplete(() =>
            {
                Destroy(tip);
            }).SetUpdate(true);
        }, false));
    }

    void EndMission_Listener(bool isWin, bool isBossMission)
    {
        // A win while SaveData.READY_TO_FIGHT_BOSS is set shows no banner at all.
        if (isWin && SaveData.READY_TO_FIGHT_BOSS.VALUE)
        {
            return;
        }

        GameObject tip = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TIP_END_MISSION), this.transform);
        SuperTextMesh missionText = tip.transform.Find("Container").transform.Find("MissionText").GetComponent<SuperTextMesh>();
        if (isWin)
        {
            missionText.color = DLUtils.RGBTOUnityColor(69, 255, 237, 255);
            missionText.text = "<c=dl_rainbow>" + I2.Loc.ScriptLocalization.MissionCompleted;
        }
        else
        {
            missionText.color = DLUtils.RGBTOUnityColor(210, 210, 210, 255);
            missionText.text = I2.Loc.ScriptLocalization.MissionFailed;
        }

        tip.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 0.0f, 1.0f);
        tip.GetComponent<RectTransform>().DOScaleY(1.0f, 0.5f).SetEase(Ease.OutBounce).SetUpdate(true);

        AddToTweenList(DOVirtual.DelayedCall(2.0f, () =>
        {
            tip.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).SetUpdate(true).OnComplete(() =>
            {
                Destroy(tip);
            }).SetUpdate(true);
        }, false));
    }

    /// <summary>
    /// Registers the tween for CleanAllItems and drops it from the list again once it completes.
    /// </summary>
    void AddToTweenList(Tween t)
    {
        tweenList.Add(t);
        t.OnComplete(() => {
            tweenList.Remove(t);
        });
    }

    public void CleanAllItems()
    {
        // Kill does not run OnComplete by default, so the list is not modified during this loop
        // and must be cleared explicitly afterwards.
        foreach (var item in tweenList)
        {
            item.Kill();
        }
        tweenList.Clear();

        // Destroy is deferred to the end of the frame, so childCount and the GetChild indices stay
        // stable and the loop reaches every child.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).DOKill();
            Destroy(this.transform.GetChild(i).gameObject);
        }
    }
}
