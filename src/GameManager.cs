/*
 * Prepares the game scene and starts play once loading ends. Start hides the main camera and
 * player, handles first-play audio and adjusts the saved tutorial phase. OnSceneLoadCompleted
 * rebuilds three runtime container objects and attaches container components to tagged scene
 * objects. After 0.8 s it builds the mission and cube managers and zooms the camera. When the zoom
 * finishes, control goes either to the tutorial or to the first mission and the premium check.
 * Premium changes arrive through a Messenger listener that exists only while the component is
 * enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using brivario.achievement;

public class GameManager : DLSingleton<GameManager>
{
    /// <summary>
    /// Static and set in Start, so it stays null until Start has run.
    /// </summary>
    public static Camera MainCamera { get { return mainCamera; } }
    public Transform BulletContainer { get { return bulletContainer; } }
    public Transform Coin3DContainer { get { return coin3DContainer; } }
    public Transform Card3DContainer { get { return card3DContainer; } }
    public CubeManager CubeManager { get { return cubeManager; } }
    public MissionManager MissionManager { get { return missionManager; } }
    /// <summary>
    /// Turns true 0.8 + 0.99 = 1.79 s after OnSceneLoadCompleted is called, shortly before the 1.9
    /// s camera zoom finishes.
    /// </summary>
    public bool GameIsLoadCompleted { get { return gameIsLoadCompleted; } }

    public bool HaltTroops { get; set; }
    private static Camera mainCamera;
    private Transform bulletContainer;
    private Transform coin3DContainer;
    private Transform card3DContainer;

    private CubeManager cubeManager;
    private MissionManager missionManager;

    private bool gameIsLoadCompleted;

    /// <summary>
    /// Paired with the removal in OnDisable so a disabled manager receives no premium events.
    /// </summary>
    void OnEnable ()
    {
        Messenger<bool>.AddListener (DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);
    }

    void OnDisable ()
    {
        Messenger<bool>.RemoveListener (DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);
    }


    protected override void Awake ()
    {
        base.Awake ();

        GameSettings.CHECK_LOWER_MISSION_LEVEL ();
    }

    void Start ()
    {
        Debug.Log ("DLAC +++++ DeviceModel: " + SystemInfo.deviceModel.ToLower ().Trim ());

        BUAD_Manager.Instance.TrackSDKInit ();
        BUAD_Manager.Instance.ADSDKInit ();
        BUAD_Manager.Instance.PreloadInsertVideo ();
        BUAD_Manager.Instance.PreloadRewardVideo ();


        // The camera stays disabled and the player stays hidden until OnSceneLoadCompleted
        // re-enables them.
        mainCamera = UnityEngine.Camera.main;
        MainCamera.enabled = false;
        PlayerController.Instance.gameObject.SetActive (false);

        // Runs only when no save data exists yet.
        if (!SaveData.HAS_SAVE_DATA.VALUE) {
            //first play use this point to turn off music and sound effect.
            DoozyUI.UIManager.Instance.isMusicOn = false;
            DoozyUI.UIManager.Instance.isSoundOn = false;
            DoozyUI.UIManager.ToggleMusic ();
            DoozyUI.UIManager.ToggleSound ();
        }

        // If the phase is past UPGRADE_CRYSTAL, the crystal upgrade step is marked done. If it
        // equals UPGRADE_CRYSTAL, the phase moves on to TIMEMACHINE. Lower phases are left
        // unchanged.
        int tutorialPhase = SaveData.TUTORIAL_PHASE.VALUE;
        if (tutorialPhase >= TutorialPhase.UPGRADE_CRYSTAL) {
            if (tutorialPhase > TutorialPhase.UPGRADE_CRYSTAL) {
                SaveData.TUTORIAL_UPGRADE_CRYSTAL.VALUE = 1;
            } else if (tutorialPhase == TutorialPhase.UPGRADE_CRYSTAL) {
                SaveData.TUTORIAL_PHASE.VALUE = TutorialPhase.TIMEMACHINE;
            }
        }

    }

    public void OnSceneLoadCompleted ()
    {
        Debug.Log ("DLAC +++++ Scene Load Completed!");

        // Index 1 is the second loaded scene, so at least two scenes must be loaded at this point.
        UnityEngine.SceneManagement.SceneManager.SetActiveScene (UnityEngine.SceneManagement.SceneManager.GetSceneAt (1));

        MainCamera.enabled = true;

        // Reports only when the highest mission level ever reached is exactly 1.
        if (1 == SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE) {
            DLSingleton<UmengSDKController>.Instance.SetUserMaxLevel (1);
        }

        // Each key is written only while absent, so the gold and gem amounts from the first call
        // are kept on later calls.
        if (!SaveData.ContainsData (8919)) {
            SaveData.SetLong (8919, SaveData.GOLD.GetGold ());
        }
        if (!SaveData.ContainsData (8920)) {
            SaveData.SetLong (8920, SaveData.GEM.VALUE);
        }

        // Containers from an earlier load are destroyed before new ones are made, so repeated
        // calls leave no duplicates.
        if (bulletContainer) {
            Destroy (bulletContainer.gameObject);
        }
        bulletContainer = new GameObject ("BulletContainer").transform;

        if (coin3DContainer) {
            Destroy (coin3DContainer.gameObject);
        }
        coin3DContainer = new GameObject ("Coin3DContainer").transform;

        if (card3DContainer) {
            Destroy (card3DContainer.gameObject);
        }
        card3DContainer = new GameObject ("Card3DContainer").transform;

        // Each tag must match an object in the scene, or GetComponent is called on null and
        // throws.
        Transform enemyStartPoint = GameObject.FindGameObjectWithTag (GameSettings.TAG_ENEMY_START_POINT).GetComponent<Transform> ();
        Transform enemyEndPoint = GameObject.FindGameObjectWithTag (GameSettings.TAG_ENEMY_END_POINT).GetComponent<Transform> ();
        Transform enemysContainer = GameObject.FindGameObjectWithTag (GameSettings.TAG_ENEMY_CONTAINER).GetComponent<Transform> ();

        Transform mergePlaneCenterPoint = GameObject.FindGameObjectWithTag (GameSettings.TAG_MERGE_PLANE_CENTER_POINT).GetComponent<Transform> ();

        List<Transform> temp = new List<Transform> ();

        // GetComponentsInChildren also returns the tagged root itself, which is removed so that
        // only its children become containers. Inactive children are skipped.
        GameObject.FindGameObjectWithTag (GameSettings.TAG_CONTAINER_ON_MERGE).GetComponentsInChildren<Transform> (temp);
        temp.Remove (GameObject.FindGameObjectWithTag (GameSettings.TAG_CONTAINER_ON_MERGE).transform);

        List<CubeContainer> containerOnMerge = new List<CubeContainer> ();

        foreach (Transform t in temp) {
            containerOnMerge.Add (t.gameObject.AddComponent<ContainerOnMerge> ());
        }

        // The same list is reused to gather the turret children.
        GameObject.FindGameObjectWithTag (GameSettings.TAG_CONTAINER_ON_TURRET).GetComponentsInChildren<Transform> (temp);
        temp.Remove (GameObject.FindGameObjectWithTag (GameSettings.TAG_CONTAINER_ON_TURRET).transform);

        List<CubeContainer> containerOnTurret = new List<CubeContainer> ();

        foreach (Transform t in temp) {
            containerOnTurret.Add (t.gameObject.AddComponent<ContainerOnTurret> ());
        }

        temp.Clear ();
        temp = null;

        Transform container = GameObject.FindGameObjectWithTag (GameSettings.TAG_CONTAINER_ON_ASHCAN).GetComponent<Transform> ();
        ContainerOnAshcan ashcan = container.gameObject.AddComponent<ContainerOnAshcan> ();

        // Both managers are null from here until the delayed call runs, so the CubeManager and
        // MissionManager properties return null during those 0.8 s.
        if (this.missionManager != null) {
            this.missionManager = null;
        }
        if (this.cubeManager != null) {
            this.cubeManager = null;
        }

        // This call and the camera call below share the 0.8 s delay. The zoom's completion handler
        // uses missionManager 1.1 s later, after this call has created it.
        DOVirtual.DelayedCall (0.8f, () => {
            this.missionManager = new MissionManager (enemyStartPoint, enemyEndPoint, enemysContainer);
            this.cubeManager = new CubeManager (mergePlaneCenterPoint, containerOnMerge, containerOnTurret, ashcan);

            PlayerController.Instance.gameObject.SetActive (true);

            //本章节进入时间穿越方法
            if (SaveData.IS_LEAPTING_THROUGH_TIME.VALUE) {

                List<CardsData.Data> gainCards = new List<CardsData.Data> ();
                foreach (CardsData.Data c in DataManager.Instance.CardsData.m_Data) {
                    // Every card type with a positive stored count is copied with that count and
                    // cleared from the save. The leap flag is reset afterwards so the transfer
                    // runs only once.
                    int gainCount = SaveData.CARD.LOAD (c.type, c.quality, false);
                    //进入下一章节时，清掉requestUpdateCount
                    if (gainCount > 0) {
                        CardsData.Data actualGainCard = CardsData.GetCopy (c, gainCount);
                        SaveData.CARD.CLEAN_BACK_CARD (actualGainCard);
                        gainCards.Add (actualGainCard);
                    }
                }

                SaveData.IS_LEAPTING_THROUGH_TIME.VALUE = false;

                if (gainCards.Count > 0) {
                    UICaller.SHOW_GET_NEW_CARD_UI (gainCards);
                }

            }
        }
        );

        // Clicks stay disabled through the intro and are enabled again in either the tutorial
        // branch or the normal branch below.
        DoozyUI.UIManager.DisableButtonClicks ();

        // The field of view starts narrow at 4.5 and zooms out to the target. DonkeyFace is
        // checked first, so it wins over iPad; for example, 6.45 is used when both flags are true.
        UnityEngine.Camera.main.fieldOfView = 4.5f;
        float fieldView = 5.55f;
        if (DLUtils.IsDonkeyFace) {
            fieldView = 6.45f;
        } else if (DLUtils.IsIpad) {
            fieldView = 5.4f;
        }

        DOVirtual.DelayedCall (0.8f, () => {
            float animationTime = 1.1f;
            // 1.1 × 0.9 = 0.99 s, so the load flag turns true just before the zoom ends.
            DOVirtual.DelayedCall (animationTime * 0.9f, () => {
                gameIsLoadCompleted = true;
            }
            );
            // SetUpdate(true) makes the tween use unscaled time, so the zoom still runs if
            // Time.timeScale is 0.
            MainCamera.DOFieldOfView (fieldView, animationTime).SetEase (Ease.OutQuad).SetUpdate (true).OnComplete (() => {
                DoozyUI.UIManager.PlayMusic (GameSettings.MUSIC_STRING, true);

                // An unfinished tutorial returns early. This skips the ads buttons, the first
                // mission and the premium check. A phase of NONE is advanced to BUY_CUBES before
                // the tutorial takes over.
                if (null != TutorialController.Instance && TutorialController.Instance.TutorialEnabled) {
                    int phase = SaveData.TUTORIAL_PHASE.VALUE;
                    if (phase < TutorialPhase.FINISHED) {
                        DoozyUI.UIManager.EnableButtonClicks ();

                        if (TutorialPhase.NONE == phase) {
                            phase = TutorialPhase.BUY_CUBES;
                            SaveData.TUTORIAL_PHASE.VALUE = phase;
                        }

                        TutorialController.Instance.OnGameSceneLoaded ();

                        AchievementController.Instance.InitAchievements ();
                        return;
                    }
                }

                UICaller.SHOW_ADS_BUTTONS (true);
                UIAds.Instance.EnableGodFingers (true);

                missionManager.StartFirstMission ();
                DoozyUI.UIManager.EnableButtonClicks ();

                CheckPremiumBonus ();

                AchievementController.Instance.InitAchievements ();

                // The task tutorial starts only when its key is unset or zero and the mission
                // level is above the start level.
                int taskTutorState = SaveData.GetInt (TutorialController.TASK_TUTOR_KEY, 0);
                int missionLevel = SaveData.MISSION_LEVEL.VALUE;
                if (taskTutorState <= 0 && missionLevel > GameSettings.TASK_TUTORIAL_START_LEVEL) {
                    TutorialController.Instance.TryStartTaskTutor ();
                }
            }
            );
        }
        );
    }

    /// <summary>
    /// Grants 100 gems at most once per UTC calendar date. For example, a last gain at 23:50 UTC
    /// and a check at 00:10 UTC the next day have different dates, so the bonus is granted. The new
    /// time is saved before the gems are added.
    /// </summary>
    private void CheckPremiumBonus ()
    {
        if (SaveData.IS_PREMIUM_USER.VALUE) {
            DateTime utcNowTime = UnbiasedTime.Instance.Now ().ToUniversalTime ();
            DateTime lastGainTime = DateTime.FromBinary (SaveData.PREMIUM_BONUS_GAIN_TIME.VALUE);

            if (utcNowTime.Date != lastGainTime.Date) {
                SaveData.PREMIUM_BONUS_GAIN_TIME.VALUE = utcNowTime.ToBinary ();

                int gemValue = SaveData.GEM.VALUE + 100;
                SaveData.GEM.VALUE = gemValue;

                Messenger<int>.Broadcast (DLEvents.ADD_GEM, 100);
                // The gem UI broadcast is sent only when that event has an entry in the Messenger
                // table.
                if (MessengerInternal.eventTable.ContainsKey (DLEvents.UI_UPDATE_GEM_AMOUNT)) {
                    Messenger<bool, int, int>.Broadcast (DLEvents.UI_UPDATE_GEM_AMOUNT, true, 100, gemValue);
                }

                UICaller.SHOW_PREMIUM_BONUS (true);
            }
        }
    }

    /// <summary>
    /// Losing premium hides the bonus UI. Gaining it runs the daily check and shows the ads
    /// buttons.
    /// </summary>
    private void OnPremiumStateChanged (bool isPremiumUser)
    {
        if (!isPremiumUser) {
            UICaller.SHOW_PREMIUM_BONUS (false);
        } else {
            CheckPremiumBonus ();

            //从游戏内账户界面进入激活premiun账户时，需要主动呼叫UI显示
            UICaller.SHOW_ADS_BUTTONS (true);
            UIAds.Instance.EnableGodFingers (true);
        }
    }

    /// <summary>
    /// The gold prefab is loaded from Resources on every call and created at the origin through the
    /// cache. It is parented under Coin3DContainer, which exists only after OnSceneLoadCompleted.
    /// InitialGold then receives the actual position.
    /// </summary>
    public void AddGoldUnit (uint goldValue, float goldSize, Vector3 position, float animDelay, float forcePower = 10f)
    {
        GameObject goldPrefab = Resources.Load<GameObject> (GameSettings.RES_GOLD_3D);
        GameObject goldObject = CacheController.Instance.InstantiatePrefab (goldPrefab, Vector3.zero, Quaternion.identity, null, CacheController.CACHE_TAG_GOLD_ANIM);
        GoldUnit gold = goldObject.GetComponent<GoldUnit> ();
        gold.transform.SetParent (Coin3DContainer);
        gold.InitialGold (goldValue, goldSize, position, animDelay, forcePower);
    }

}
