/*
 * Runs the mission loop: it builds a MissionData for the saved level, schedules enemy spawns with
 * DOTween delayed calls, and reacts to kills and to the player's death. StartMission first clears
 * leftover enemies and tweens. After delayTime it spawns one enemy every intervalTime seconds and
 * tracks each pending spawn in addEnemyTweenList. KillEnemy, LostMission and BossFight may change
 * SaveData.MISSION_LEVEL, then call InitialMissionData to rebuild missionData from that saved
 * value, then call StartMission. A level is won once enemyList and addEnemyTweenList are both
 * empty.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System;

public class MissionManager {

	/// <summary>
	/// Pending per-enemy spawn tweens. Each removes itself on completion, so an empty list means
	/// every spawn of the level has fired.
	/// </summary>
	readonly List<Tween> addEnemyTweenList = new List<Tween>();

	Transform enemyStartPoint;
	Transform enemyEndPoint;
	Transform enemysContainer;
	/// <summary>
	/// Delayed call that announces the level to the UI before spawning starts.
	/// </summary>
	Tween missionMessengerTween;
	/// <summary>
	/// Outer delayed call that creates the per-enemy spawn tweens once the start delay passes.
	/// </summary>
	Tween addEnemyWaitTween;
	/// <summary>
	/// Time-scale ramp started on victory; its OnComplete advances the level and starts the next
	/// one.
	/// </summary>
	Tween gameWinTween;


	MissionData missionData;
	bool missionStarted;
	/// <summary>
	/// Non-null while a weather effect runs; StartMission rolls no new weather until this timer
	/// clears it.
	/// </summary>
	Tween weatherTween;

    /// <summary>
    /// current enemy list
    /// </summary>
    public List<Enemy> enemyList;

    /// <summary>
    /// missionData reflects SaveData.MISSION_LEVEL at construction; nothing spawns until
    /// StartFirstMission or another path calls StartMission.
    /// </summary>
    public MissionManager(Transform enemyStartPoint, Transform enemyEndPoint, Transform enemysContainer)
    {

		this.enemyStartPoint = enemyStartPoint;
		this.enemyEndPoint = enemyEndPoint;
		this.enemysContainer = enemysContainer;

        enemyList = new List<Enemy>();

        InitialMissionData();
    }

	//初始化關卡資訊
    void InitialMissionData()
    {
        // The new data is read from SaveData.MISSION_LEVEL, so callers must write the next level
        // there before calling.
        missionData = null;
		missionData = new MissionData (SaveData.MISSION_LEVEL.VALUE);
    }

	//開始當前的關卡，此時生怪物
	void StartMission(float delayTime,float intervalTime)
    {
		DLSingleton<UmengSDKController>.Instance.StartLevel(missionData.MissionLevel); 

        // Clearing first stops old spawn tweens from later calling AddEnemy with the new level's
        // missionData.
        ClearAllEnemy();
		ClearAllTween ();

        addEnemyTweenList.Clear();

		// The UI banner fires at 70% of delayTime; for example, a 2 s delay shows it at 1.4 s. The
		// false argument makes these delayed calls follow Time.timeScale.
		float tweenDelayTime = delayTime * 0.7f;
		missionMessengerTween = DOVirtual.DelayedCall (tweenDelayTime, () => {
			Messenger<int,bool>.Broadcast(DLEvents.UI_START_MISSION, missionData.MissionLevel,missionData.BossMission);
		}, false);

		// The flag is sampled here to pause the outer wait below. The inner loop reads it again
		// when the delay fires, so a halt set in between still pauses the spawns.
		bool bForcePause = DLSingleton<GameManager>.Instance.HaltTroops;

		addEnemyWaitTween = DOVirtual.DelayedCall(delayTime, () =>
        {
            Messenger<string,object,object>.Broadcast(TutorialEvents.SIMPLE_TRIGGER,TutorialEvents.TRIGGER_MISSION_START, missionData.MissionLevel);

			// Spawn indices listed in eliteIndex become elites; EliteCount is 0 or 1, as
			// MissionData sets it.
			int[] eliteIndex = DLUtils.GetRandomArray (missionData.EliteCount, 0, missionData.EnemyCount);
			for (int i = 0; i < missionData.EnemyCount; i++)
            {

				bool isElite = false;
				if (missionData.EliteCount > 0) {
					for (int ei = 0; ei < eliteIndex.Length; ei++) {
						if (i == eliteIndex [ei]) {
							isElite = true;
						}
					}
				}

                //每隔 intervalTime 秒生一隻怪
				Tween addEnemyTween = DOVirtual.DelayedCall (i * intervalTime, () => {
					AddEnemy (isElite);
				}, false);

                // The victory check in KillEnemy relies on this self-removal draining the list.
                // Setting the variable to null only clears the captured local.
                addEnemyTween.OnComplete (() =>
                {	
					addEnemyTweenList.Remove (addEnemyTween);
					addEnemyTween = null;
                });

				addEnemyTweenList.Add (addEnemyTween);

				// Spawn tweens created while troops are halted start paused until ResumeTroops
				// plays them.
				if (DLSingleton<GameManager>.Instance.HaltTroops)
					addEnemyTween.Pause ();
				
            }
        }, false);

		//當前關卡是否暫時暫停生怪
		if (bForcePause)
			addEnemyWaitTween.Pause ();

        
		// The light is looked up by object name on every start; if it is not found, the color
		// change is skipped.
		GameObject lightObj = GameObject.Find ("Directional Light"); 
		Light mainLight = null;
		if (lightObj) 
			mainLight = lightObj.GetComponent<Light> (); 

        // boss block
        if (missionData.BossMission)
        {
			DoozyUI.UIManager.PlaySound ("BossMission");

			// The light tints over 1.2 s. The else branch restores LIGHT_COLOR_NORMAL, so the
			// color always follows whether the current level is a boss level.
			if (mainLight != null)
				mainLight.DOColor (GameSettings.LIGHT_COLOR_BOSS, 1.2f).SetUpdate (false);
        }
        else
        {
			if (mainLight != null)
				mainLight.DOColor (GameSettings.LIGHT_COLOR_NORMAL, 1.2f).SetUpdate (false);

        }

		//隨機的天氣效果
		if (weatherTween == null) {
			// Weather is forced on mission 12 before any time leap. After 1, 2 or 3 leaps it is
			// forced on the level that many past GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(leaps − 1).
			bool forcedBeforeFirstLeap = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 0 && missionData.MissionLevel == 12;
			bool forcedAfterFirstLeap = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 1 && missionData.MissionLevel == (GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 1);
			bool forcedAfterSecondLeap = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 2 && missionData.MissionLevel == (GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 2);
			bool forcedAfterThirdLeap = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 3 && missionData.MissionLevel == (GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1) + 3);
			// Otherwise the chance is 10%, because integer Range(0, 100) yields 0–99.
			if (UnityEngine.Random.Range (0, 100) < 10 || forcedBeforeFirstLeap || forcedAfterFirstLeap || forcedAfterSecondLeap || forcedAfterThirdLeap) {
				// Only scene codes 1 to 4 enable an effect; for any other code the timer still
				// starts with nothing shown.
				int sceneCode = GameSettings.GET_SCENE_AND_WAY_CODE ().Item1;

				if (sceneCode == 1) {
					DLSingleton<VideoEffectManager>.Instance.rain.gameObject.SetActive (true);
				} else if (sceneCode == 2) {
					DLSingleton<VideoEffectManager>.Instance.motes.gameObject.SetActive (true);
				} else if (sceneCode == 3) {
					DLSingleton<VideoEffectManager>.Instance.leaves.gameObject.SetActive (true);
				} else if (sceneCode == 4) {
					DLSingleton<VideoEffectManager>.Instance.snow.gameObject.SetActive (true);
				}

				// The effect lasts 40–60 s. The true argument makes this timer ignore
				// Time.timeScale, and clearing weatherTween lets a later StartMission roll weather
				// again.
				weatherTween = DOVirtual.DelayedCall (UnityEngine.Random.Range (40f, 60f), () => {
					DLSingleton<VideoEffectManager>.Instance.StopAllEffects ();
					weatherTween.Kill ();
					weatherTween = null;
				}, true);
			}
		}
    }

	/// <summary>
	/// Leaves the current level for the next one. It reports the current level as failed, clears
	/// enemies, tweens and READY_TO_FIGHT_BOSS, sets the saved level to level + 1, and restarts
	/// with half the usual start delay.
	/// </summary>
	public void BossFight()
    {
		DLSingleton<UmengSDKController>.Instance.FailLevel(missionData.MissionLevel);

        ClearAllCurrentObject();

		SaveData.MISSION_LEVEL.VALUE = missionData.MissionLevel + 1;

        InitialMissionData();
		StartMission(GameSettings.MISSION_INTERVAL * 0.5f, GameSettings.ENEMY_UNIT_INTERVAL);
    }


    /// <summary>
    /// 當主角被打死，遊戲失敗的處理
    /// </summary>
    public void LostMission()
    {
		DLSingleton<UmengSDKController>.Instance.FailLevel(missionData.MissionLevel);

		// Counts losses since the last win; KillEnemy resets it to 0 on victory.
		SaveData.LOST_COUNT_FOR_UFO.VALUE += 1;

        // Only enemies are cleared here; StartMission's ClearAllTween later kills the pending
        // spawn tweens.
        ClearAllEnemy();

		DG.Tweening.ShortcutExtensions.DOShakePosition(GameManager.MainCamera, 1f, 0.6f,8,20,true);

		// Losing a boss level arms READY_TO_FIGHT_BOSS. BOSS_CHALLENGE_LOST_FIRSTTIME is 1 on the
		// first loss at this stage and 0 on repeated losses at the same stage.
		if (missionData.BossMission) {
			SaveData.READY_TO_FIGHT_BOSS.VALUE = true;

			if (SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE != missionData.MissionLevel) {
				SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE = missionData.MissionLevel;
				SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE = 1;
			} else {
				SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE = 0;
			}
			Messenger<string, object, object>.Broadcast (TutorialEvents.SIMPLE_TRIGGER, TutorialEvents.TRIGGER_BOSS_CHALLENGE_READY, missionData.MissionLevel);
		}
        Messenger<string,object,object>.Broadcast(TutorialEvents.SIMPLE_TRIGGER,TutorialEvents.TRIGGER_MISSION_FAILED, missionData.MissionLevel);

        
		int from = missionData.MissionLevel;
		int to = from;
        // The player drops back one level unless they are on level 1 or the previous level is a
        // boss level. For example, losing level 7 saves 6, but if level 6 were a boss level the
        // player would stay on 7.
        if (missionData.MissionLevel > 1 && !GameSettings.IS_BOSS_MISSION(missionData.MissionLevel - 1)) {
			to = missionData.MissionLevel - 1;
			SaveData.MISSION_LEVEL.VALUE = to;
        }
        // Persisted before the broadcasts and before InitialMissionData rereads MISSION_LEVEL.
        SaveData.SAVE_ALL_TO_PLAYER_PREFS();
		Messenger<int, int>.Broadcast (TutorialEvents.MISSION_LEVEL_UPDATE, from, to);

        Messenger<bool,bool>.Broadcast(DLEvents.UI_END_MISSION, false, missionData.BossMission);

        InitialMissionData();
		StartMission(GameSettings.MISSION_INTERVAL, GameSettings.ENEMY_UNIT_INTERVAL);
    }

    void AddEnemy(bool isElite)
    {
        // The prefab loads from enemies/enemy_<EnemyCode>, so each code from 1 to 9 needs a
        // matching resource.
        GameObject enemyObject = GameObject.Instantiate(Resources.Load<GameObject>("enemies/enemy_" + missionData.EnemyCode), enemysContainer);
		enemyObject.layer = LayerMask.NameToLayer (GameSettings.LAYER_ENEMY);
		enemyObject.transform.position = enemyStartPoint.position;      
		Enemy enemy = enemyObject.GetComponent<Enemy>();

		// An elite is 1.5× size. MissionData gives elites only to non-boss levels, so this factor
		// never stacks with the boss scaling below.
		if (isElite) {
			enemyObject.transform.localScale = enemyObject.transform.localScale * 1.5f;
		}

		if (missionData.BossMission) {
            int n = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
			// Bosses at or past the next time-leap level get 2.3× size and superBossEff; for
			// example, if GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(n) is 50, bosses from level 50 on
			// qualify.
			if (SaveData.MISSION_LEVEL.VALUE >= GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(n)) {
				enemyObject.transform.localScale = enemyObject.transform.localScale *2.3f;
				enemy.superBossEff.SetActive (true);
			} else {
				enemyObject.transform.localScale = enemyObject.transform.localScale *2f;
			}
		}



		// The enemy is listed and broadcast before InitialEnemyData runs, so UI listeners receive
		// it before its data is set.
		enemyList.Add(enemy);
		Messenger<Enemy>.Broadcast (DLEvents.UI_NEW_ENEMY, enemy);

		enemy.InitialEnemyData(enemyEndPoint, missionData.MissionLevel, missionData.GetEnemyLife(isElite),missionData.EnemySpeed, isElite, missionData.BossMission);
    }
		
    /// <summary>
    /// Checks run in the order elite, boss, monster, so each kill raises exactly one counter; an
    /// enemy flagged both elite and boss counts as an elite.
    /// </summary>
    void OnEnemyKilled(Enemy enemy)
    {
		//統計擊殺數量
		if (enemy.IsElite) {
			int eliteNum = SaveData.GetInt ("exelite_kills", 0) + 1;
			SaveData.SetInt ("exelite_kills", eliteNum);
			Messenger<string,int,int>.Broadcast (DLEvents.KILL_EVENT, "elite", eliteNum,1);
			return;
		}
		if (enemy.IsBoss) {
			int bossNum = SaveData.GetInt ("exboss_kills",0) + 1;
			SaveData.SetInt ("exboss_kills", bossNum);
			Messenger<string,int,int>.Broadcast (DLEvents.KILL_EVENT, "boss", bossNum,1);
			return;
		}
		int monster = SaveData.GetInt ("exmonster_kills",0) + 1;
		SaveData.SetInt ("exmonster_kills", monster);
		Messenger<string,int,int>.Broadcast (DLEvents.KILL_EVENT, "monster", monster,1);

    }

    public void KillEnemy(Enemy enemy)
    {
        OnEnemyKilled(enemy);

		// Coin size favors the elite check, matching the counter order above.
		uint coinValue = GameSettings.DROP_GOLD_VALUE (enemy.IsElite,enemy.IsBoss);
		float coinSize = GameSettings.GOLD_SIZE_VALUE_SMALL;
		if (enemy.IsElite) {
			coinSize = GameSettings.GOLD_SIZE_VALUE_MEDIUM;
		}else if (enemy.IsBoss) {
			coinSize = GameSettings.GOLD_SIZE_VALUE_BIG;
		}
        
        // Double-coin and premium players get a second unit of the same value, with an auto-pick
        // delay 0.5 s later.
        int doubleCoin = 1;
	    if(SaveData.ADS_DOUBLE_COIN.VALUE || SaveData.IS_PREMIUM_USER.VALUE)
            doubleCoin = 2;

        GameManager gm = DLSingleton<GameManager>.Instance;
	    for(int i = 0; i < doubleCoin; ++i)
            gm.AddGoldUnit(coinValue, coinSize, enemy.transform.position, GameSettings.GOLD_AUTO_PICK_WAIT_TIME + (i * 0.5f), 10);
		
		//BOSS掉卡
		if (missionData.BossMission) {
            // Every boss kill drops the DROP_CARD list: each card is saved unopened, spawned as a
            // 3D icon at the boss position, and the whole list is broadcast for the popup.
            List<CardsData.Data> dropCards = GameSettings.DROP_CARD(false,false,0);

            foreach (CardsData.Data it in dropCards)
            {
                //Get the Card Data...
                it.isOpened = false;
                SaveData.CARD.SAVE(it);

                //得到卡片 3D物件
                CardIcon3D card = GameObject.Instantiate(Resources.Load<CardIcon3D>(GameSettings.RES_CARD_ICON3D));
                //初始化卡片屬性...
                card.InitializeCard(it, enemy.transform.position, GameSettings.CARD_AUTO_PICK_WAIT_TIME, 10);
                card.transform.SetParent(DLSingleton<GameManager>.Instance.Card3DContainer);
            }


            //發送卡popup
            Messenger<List<CardsData.Data>>.Broadcast(DLEvents.CARDS_ANIM_LAUNCH, dropCards);
         }

			

		// DeleteEnemy removes this enemy from enemyList before the victory check.
		DeleteEnemy(enemy);

		// Victory needs no living enemies and no pending spawns; killing the last visible enemy
		// while a spawn tween still waits does not win.
		if (enemyList.Count == 0 && addEnemyTweenList.Count == 0)
        {
			DLSingleton<UmengSDKController>.Instance.FinishLevel(missionData.MissionLevel);

			SaveData.LOST_COUNT_FOR_UFO.VALUE = 0;

			float gameWinDelayTimeForBossCardPopup = (SaveData.READY_TO_FIGHT_BOSS.VALUE) ? 0 : 1.2f; // 無過王進宮則等1.2秒

			// Ramps Time.timeScale from 0 back to its value at the time of the kill over the
			// chosen duration; a duration of 0 completes at once. All level changes wait for
			// OnComplete.
			gameWinTween = DOVirtual.Float (0.0f, Time.timeScale, gameWinDelayTimeForBossCardPopup, (float value) => {
				Time.timeScale = value;
            }).OnComplete(() => {
                //Unlock new container.
                for(int i = 0; i < GameSettings.UNLOCK_NEW_CONTAINER_MERGE_MISSION.Length; ++i)
                {
                    // Each reached threshold adds one merge container while the count unlocked
                    // beyond NEW_USER_MERGE_COUNT is at or below the threshold's index. With
                    // thresholds {5, 20}, a count of 0 and level 20 finished, i=0 unlocks one
                    // (count 1), then i=1 sees 1 ≤ 1 and unlocks another.
                    int addLevelBarCount = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE - GameSettings.NEW_USER_MERGE_COUNT;
                    int unlockMission = GameSettings.UNLOCK_NEW_CONTAINER_MERGE_MISSION[i];
                    if(missionData.MissionLevel >= unlockMission)
                    {
                        int idx = Array.IndexOf(GameSettings.UNLOCK_NEW_CONTAINER_MERGE_MISSION, unlockMission);
                        if(addLevelBarCount <= idx)
                        {
                            int _val = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE + 1;
                            SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE = _val;
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewMergeContainer();

                            UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.Merge, CubeSetting.ColorType.yellow); 
                            Messenger<string,int>.Broadcast(DLEvents.GAME_SIGNAL,"unlock-merger", _val);
                        }
                    }
                }

                // Turret containers follow the same catch-up rule, using NEW_USER_TURRET_COUNT.
                for(int i = 0; i < GameSettings.UNLOCK_NEW_CONTAINER_TURRET_MISSION.Length; ++i)
                {
                    int addTurretBarCount = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE - GameSettings.NEW_USER_TURRET_COUNT;
                    int unlockMission = GameSettings.UNLOCK_NEW_CONTAINER_TURRET_MISSION[i];
                    if(missionData.MissionLevel >= unlockMission)
                    {
                        int idx = Array.IndexOf(GameSettings.UNLOCK_NEW_CONTAINER_TURRET_MISSION, unlockMission);
                        if(addTurretBarCount <= idx)
                        {
                            int _val = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE + 1;
                            SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE = _val;
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewTurretContainer();

                            UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.Turret, CubeSetting.ColorType.yellow);
                            Messenger<string,int>.Broadcast(DLEvents.GAME_SIGNAL,"unlock-turret", _val);
                        }
                    }
                }

				// UNLOCKED_CUBE is compared with the threshold index directly. The color shown is
				// the ColorType at position UNLOCKED_CUBE − 1 in Enum.GetValues order (by
				// underlying value), so going from 2 to 3 shows the third value.
				for(int i = 0; i < GameSettings.UNLOCK_NEW_CUBE_COLOR_MISSION.Length; ++i)
				{
					int unlockMission = GameSettings.UNLOCK_NEW_CUBE_COLOR_MISSION[i];
					if(missionData.MissionLevel >= unlockMission)
					{
						int idx = Array.IndexOf(GameSettings.UNLOCK_NEW_CUBE_COLOR_MISSION, unlockMission);
						int color = SaveData.UNLOCKED_CUBE.VALUE;
						if(color <= idx)
						{
							SaveData.UNLOCKED_CUBE.VALUE = color + 1;
							CubeSetting.ColorType[] array = Enum.GetValues(typeof(CubeSetting.ColorType)) as CubeSetting.ColorType[];
							CubeSetting.ColorType type = array[SaveData.UNLOCKED_CUBE.VALUE - 1];

							UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.NewCube, type);
						}
					}
				}

                // The time scale is rebuilt from settings, not from the value before the ramp:
                // DOUBLE_GAME_SPEED or 1, times baseTimeScale.
                Time.timeScale = (SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE) ? GameSettings.DOUBLE_GAME_SPEED : 1;
				Time.timeScale = Time.timeScale * GameSettings.baseTimeScale;
                //關卡++
				if (missionData.BossMission) {
					// A won boss level disarms the boss challenge.
					SaveData.READY_TO_FIGHT_BOSS.VALUE = false;
				}
                // The level advances unless a boss challenge is still armed and the next level is
                // a boss level. In that case the saved level stays put, so the restart below
                // replays this level, and the boss-challenge trigger fires instead.
                bool BossContinue = SaveData.READY_TO_FIGHT_BOSS.VALUE;
				if (!BossContinue || !GameSettings.IS_BOSS_MISSION(missionData.MissionLevel+1))
				{
                    int from = missionData.MissionLevel;
                    int to = missionData.MissionLevel + 1;
					SaveData.MISSION_LEVEL.VALUE = to;
					Messenger<int, int>.Broadcast (TutorialEvents.MISSION_LEVEL_UPDATE, from, to);

					// The historical maximum only grows, and the SDK controller is told each new
					// maximum.
					if (SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE < to)
					{
						SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE = to;
						DLSingleton<UmengSDKController>.Instance.SetUserMaxLevel(to);
					}

				}
				else if (BossContinue & GameSettings.IS_BOSS_MISSION (missionData.MissionLevel + 1)) {
					Messenger<string, object, object>.Broadcast (TutorialEvents.SIMPLE_TRIGGER, TutorialEvents.TRIGGER_BOSS_CHALLENGE_READY, missionData.MissionLevel);
				}

				SaveData.SAVE_ALL_TO_PLAYER_PREFS ();

				Messenger<bool,bool>.Broadcast(DLEvents.UI_END_MISSION, true, missionData.BossMission);
				Messenger<UIMainButtons.NewTipType>.Broadcast(DLEvents.UI_NEW_TIP_SHOW,UIMainButtons.NewTipType.NewTimeMachine);

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    TryToShowRatingTip();
                }, false);

                InitialMissionData();
                StartMission(GameSettings.MISSION_INTERVAL, GameSettings.ENEMY_UNIT_INTERVAL);

            });
        }
    }

    /// <summary>
    /// Removes the enemy from enemyList and leaves an explosion at its position, 1.1× for normal
    /// enemies, 1.5× for elites and 2× for bosses.
    /// </summary>
    public void DeleteEnemy(Enemy enemy)
    {
        Messenger<Enemy>.Broadcast (DLEvents.UI_DELETE_ENEMY, enemy);

        if(enemyList.Contains(enemy))
            enemyList.Remove(enemy);


		ParticleSystem ps = GameObject.Instantiate(Resources.Load<ParticleSystem>(GameSettings.RES_ENEMY_EXPLOSION));
		ps.transform.position = enemy.transform.position;
		ps.transform.SetParent(DLSingleton<GameManager>.Instance.BulletContainer);
		var main = ps.main;
		// Makes the explosion object destroy itself when the particle system stops.
		main.stopAction = ParticleSystemStopAction.Destroy;

		float explosionSizeRate = 1.1f;
		if (enemy.IsElite) {
			explosionSizeRate = 1.5f;
		}else if (enemy.IsBoss) {
			explosionSizeRate = 2f;
		}
		ps.transform.localScale = Vector3.one * explosionSizeRate;

		// Only the visual object is destroyed; gold, cards and victory are handled by KillEnemy.
		UnityEngine.Object.Destroy(enemy.gameObject);
    }

    /// <summary>
    /// 殺死場景上的所有當前敵人
    /// </summary>
	void ClearAllEnemy()
    {
		// Each DeleteEnemy call removes enemyList[0], so this loop empties the list.
		while (enemyList.Count > 0) {
			DeleteEnemy (enemyList [0]);
		}
        enemyList.Clear();
    }


	/// <summary>
	/// Kills the announcement, the outer wait and every pending spawn tween. Kill does not run
	/// OnComplete, so each spawn tween is removed from the list by hand here.
	/// </summary>
	void ClearAllTween()
	{
		if (missionMessengerTween != null)
		{
			missionMessengerTween.Kill();
			missionMessengerTween = null;
		}

		if (addEnemyWaitTween != null)
		{
			addEnemyWaitTween.Kill();
			addEnemyWaitTween = null;
		}

        // Kill all tweens to prevent a NullReferenceException.
		while (addEnemyTweenList.Count > 0)
		{
			Tween tweener = addEnemyTweenList[0];
			tweener.Kill();
			addEnemyTweenList.Remove(tweener);
			tweener = null;
		}
	}
	/// <summary>
	/// Pausing keeps each tween's elapsed time until ResumeTroops plays it again; spawn tweens
	/// created later start paused if GameManager.HaltTroops is set.
	/// </summary>
	public void HaltTroops()
	{
		if (addEnemyWaitTween != null)
			addEnemyWaitTween.Pause ();
		if(addEnemyTweenList.Count>0)
			for (int i = 0; i < addEnemyTweenList.Count; i++)
				addEnemyTweenList [i].Pause ();
	}
	public void ResumeTroops()
	{
		if (addEnemyWaitTween != null)
			addEnemyWaitTween.Play ();
		if(addEnemyTweenList.Count>0)
			for (int i = 0; i < addEnemyTweenList.Count; i++)
				addEnemyTweenList [i].Play ();
	}

    public void ClearAllCurrentObject()
    {
        ClearAllTween();
        ClearAllEnemy();

		// Also disarms any pending boss challenge.
		SaveData.READY_TO_FIGHT_BOSS.VALUE = false;
    }
    /// <summary>
    /// Killing the victory tween skips its OnComplete, so the level does not advance or restart.
    /// </summary>
    public void ClearGameWinTween()
    {
        if(gameWinTween != null) //have double kill game-win-tween event
            gameWinTween.Kill();
    }

	private void TryToShowRatingTip()
	{
	}



	public void StartFirstMission ()
	{
		// The first start uses half of MISSION_INTERVAL as its delay, the same as BossFight.
		float delay = GameSettings.MISSION_INTERVAL * 0.5f;
		StartMission (delay, GameSettings.ENEMY_UNIT_INTERVAL);
	}

    //當前關卡是否已開始生怪
    public bool IsMissionStarted ()
	{
		return missionStarted;
	}

}
