/*
 * Runs the game's reward-video ads and the timed boosts they grant. Start begins a one-second
 * looping tick (AdsTimeSub), subscribes to remote-settings completion and initializes the ad SDK,
 * which preloads a reward video. SHOW_REWARD_VIDEO pauses music and stores a unique tag, the pid
 * and the callback on the singleton before showing an ad. OnTTAdEvent matches the completion event
 * by that tag, then pays out, resumes music, counts the watch and queues the next load. The tick
 * schedules UFO flyovers that carry an ad offer, counts down the saved boost timers, keeps their
 * unlock flags in step and broadcasts UI reminders.
 */
using UnityEngine;
using DG.Tweening;
using DoozyUI;
using I2.Loc;
using System;
using brivario.plugin.toutiao;

/// <summary>
/// Reached through DLSingleton&lt;AdsManager&gt;.Instance; the static SHOW_REWARD_VIDEO writes its
/// pending-ad state onto that instance, where OnTTAdEvent reads it back.
/// </summary>
public class AdsManager : DLSingleton<AdsManager> {

    /// <summary>
    /// Reward kinds: AdsTimeSub picks one per UFO into currentUFOAdType, defaulting to Coin, and
    /// the four boost kinds are the payload of UI_ADS_TIME_OVER broadcasts.
    /// </summary>
    public enum AdsType {
        SpeedX2,
        AutoMerge,
        AttackX2,
        CoinX2,
        Gem,
        DoubleOfflineEarnings,
        Card,
        Coin
    }
    /// <summary>
    /// NonSerialized keeps these tuning values out of Unity serialization, so scene data cannot
    /// override the initializers given here.
    /// </summary>
    [System.NonSerialized]
	public int ads_auto_merge_bonus_time = 300;
    [System.NonSerialized]
    public int ads_double_game_speed_bonus_time = 300;
    [System.NonSerialized]
    public int ads_double_coin_bonus_time = 300;
    [System.NonSerialized]
	public int ads_double_attack_bonus_time = 300;
    [System.NonSerialized]
    public int shop_gem_bonus_pre_ads = 5;
    [System.NonSerialized]
    public  bool show_gems_ad_shop = true;
    [System.NonSerialized]
    public  bool show_gems_shop = false;
    [System.NonSerialized]
    public  float enemy_life_correction = 1.0f;
    [System.NonSerialized]
    public  float enemy_life_pow = 2.25f;
    [System.NonSerialized]
    public  float enemy_life_pow_add_per_level = 0.0012f;
    [System.NonSerialized]
    public  float enemy_life_pow_add_per_level_force = 0.0020f;
    [System.NonSerialized]
    public  float enemy_life_pow_add_per_world = 0.010f;
    [System.NonSerialized]
    public  int ufo_ad_interval = 401;
    [System.NonSerialized]
    public  int ufo_free_amount_per_day = 10;
    [System.NonSerialized]
    public  int card_store_flush_interval = 3600;
    [System.NonSerialized]
    public  int shop_gem_bonus_ads_interval = 1800;
    [System.NonSerialized]
    public  int shop_coin_bonus_ads_interval = 1200;

    public  AdsType CurrentUFOAdType => currentUFOAdType;

    [System.NonSerialized]
    public  float offline_earning_addition = 0.25f;
    [System.NonSerialized]
    public int shop_coin_bonus_pre_ads = 120;

    /// <summary>
    /// Each one holds a looping reminder while its boost has run out; null means no reminder is
    /// running, which lets AdsTimeSub start exactly one per expiry.
    /// </summary>
    private Tween adTipTween_speedx2 = null;
    private Tween adTipTween_autoMerge = null;
    private Tween adTipTween_attackx2 = null;
    private Tween adTipTween_coinx2 = null;

    private float adTipAnimationInterval = 12.0f;

    public bool FreeUFO => freeUFO;

    /// <summary>
    /// Seconds counted toward nextUFOTime. A nextUFOTime of 0 means a new wait must be drawn on the
    /// next tick.
    /// </summary>
    private int UFOAdTimer = 0;
    private int nextUFOTime = 0;
    private Transform UFO = null;
    private bool freeUFO = false;
    private bool forceFreeUFO = false;
    private AdsType currentUFOAdType = AdsType.Coin;

    /// <summary>
    /// A pending delayed load; while it is non-null, OnTTAdEvent does not schedule another load.
    /// </summary>
    private Tween adLoader_ = null;
    /// <summary>
    /// Tag of the video being shown. It stays set until completion or close, and only an event
    /// whose usrData equals it pays out.
    /// </summary>
    private string listenerTag_ = null;
    private bool musicWasOn_ = true;
    private string adPid_ = null;
    private Action<string> adFinishCallback_ = null;

    // Use this for initialization
    void Start() {
		// DOVirtual.DelayedCall ignores time scale by default, so this loop fires every real
		// second forever; AdsTimeSub itself returns early when timeScale is under 0.1.
		DOVirtual.DelayedCall(1.0f, AdsTimeSub).SetLoops(-1);
        // OnRemoteSettingsUpdated schedules the next ForceUpdate, so this one subscription keeps a
        // refresh chain going.
        RemoteSettings.Completed += OnRemoteSettingsUpdated;

        InitToutiaoSdk();
        InitAppLogSdk();
    }

    /// <summary>
    /// RemoteSettings.Completed is a static event that would otherwise keep calling into this
    /// destroyed object.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        RemoteSettings.Completed -= OnRemoteSettingsUpdated;
    }

    private void InitToutiaoSdk() {
        // The listener is registered before InitSdk so that events from the first load reach
        // OnTTAdEvent.
        DLSingleton<TTAdController>.Instance.RegisterListener(OnTTAdEvent);

        var args = new TTArgInit();
        args.appName = "方块君要挺住-安卓";
        args.appId = "YOUR_APP_ID";
        args.useTextureView = true;
        args.debug = true;
        args.allowShowNotify = true;
        args.allowShowPageWhenScreenLock = true;
        args.supportMultiProcess = false;
        DLSingleton<TTAdController>.Instance.InitSdk(args);

        // The saved key marks the first launch, so the permission request runs once unless
        // PlayerPrefs is cleared.
        if (!PlayerPrefs.HasKey("game_entered")) {
            DLSingleton<TTAdController>.Instance.RequestPermission();
            PlayerPrefs.SetString("game_entered", "1");
        }

        LoadRewardAd(0.1f);
    }

    private void InitAppLogSdk() {
    }

    /// <summary>
    /// Schedules one reward-video load after delayTime seconds and replaces any load already
    /// pending. The callback clears adLoader_ so that a later error or close can schedule a fresh
    /// load.
    /// </summary>
    void LoadRewardAd(float delayTime) {
        if (adLoader_ != null) {
            adLoader_.Kill();
            adLoader_ = null;
        }
        adLoader_ = DOVirtual.DelayedCall(delayTime, ()=> {
            TTArgAdSlot adSlot = new TTArgAdSlot();
            adSlot.codeId = "YOUR_AD_SLOT_ID";
            adSlot.rewardName = "方块君要挺住-安卓_激励视频_1";
            adSlot.imageAcceptedWidth = 1080;
            adSlot.imageAcceptedHeight = 1920;
            adSlot.userID = "";
            adSlot.orientation = "vertical";

            DLSingleton<TTAdController>.Instance.LoadAd(TTAdController.AD_TYPE_REWARD, adSlot, "reward");

            if (adLoader_ != null) {
                adLoader_.Kill();
                adLoader_ = null;
            }
        });
    }
    /// <summary>
    /// Dispatches SDK events by listener and function-name strings. Both a load error and an ad
    /// close schedule a reload 3 seconds later unless one is already pending, so a new video is
    /// queued after every show.
    /// </summary>
    void OnTTAdEvent(TTAdEvent evt) {
		if ("RewardVideoAdListener" == evt.listener) {
            if ("onRewardVideoAdLoad" == evt.funcName) {
            }else if ("onError" == evt.funcName) {
                if (adLoader_ == null) {
                    LoadRewardAd(3.0f);
                }
                return;
            }
        } else if ("RewardAdInteractionListener" == evt.listener) {
            if ("onVideoComplete" == evt.funcName) {
                if (evt.usrData == listenerTag_) {
                    listenerTag_ = null;

                    // The reward callback runs before music resumes and before OnWatchAd counts
                    // the watch.
                    adFinishCallback_(adPid_);
                    
                    if (musicWasOn_ && null != UIManager.MusicAudioSource) {
                        UIManager.MusicAudioSource.Play();
                    }

                    OnWatchAd();
                }
            } else if ("onRewardVerify" == evt.funcName) {
            } else if ("onAdClose" == evt.funcName) {
                // A tag still set means the video closed before completing: music resumes here.
                if (listenerTag_ != null && musicWasOn_ && null != UIManager.MusicAudioSource) {
                    UIManager.MusicAudioSource.Play();
                }
                // Clearing the tag here means any later completion event for this ad no longer
                // matches.
                listenerTag_ = null;
                if (adLoader_ == null) {
                    LoadRewardAd(3.0f);
                }
            }
        }
    }

    /// <summary>
    /// Plays a reward video for pid; playVideoFinishedCallback receives pid only when the video
    /// completes. In the editor it skips the SDK, waits 0.5 seconds and rewards as if a video had
    /// finished.
    /// </summary>
    public static void SHOW_REWARD_VIDEO(string pid, Action<string> playVideoFinishedCallback) {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            bool musicIsOn = DoozyUI.UIManager.Instance.isMusicOn;
            if (musicIsOn && null != UIManager.MusicAudioSource) {
                UIManager.MusicAudioSource.Pause();
            }
            UICaller.SHOW_WAITING_LAYER();
            DOVirtual.DelayedCall(0.5f, () => {
                UICaller.HIDE_WAITING_LAYER();
                playVideoFinishedCallback(pid);
                if (musicIsOn && null != UIManager.MusicAudioSource) {
                    UIManager.MusicAudioSource.Play();
                }
                OnWatchAd();
            });
            return;
        }

        // The first lambda returns true once it has handed a loaded ad to the SDK and false when
        // none is loaded; the second lambda shows the AdsTimeOut tip.
        UICaller.SHOW_WAITING_LAYER(0.5f, 10, ()=> {
            if (DLSingleton<TTAdController>.Instance.HasAd(TTAdController.AD_TYPE_REWARD)) {
                bool musicIsOn = DoozyUI.UIManager.Instance.isMusicOn;
                if (musicIsOn && null != UIManager.MusicAudioSource) {
                    UIManager.MusicAudioSource.Pause();
                }

                // A timestamp down to the microsecond gives each show its own tag, so events
                // belonging to an earlier ad do not match it.
                string tag = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff:ffffff");

                // The method is static, so it stores the pending ad on the singleton, where
                // OnTTAdEvent looks for it when the video completes.
                AdsManager manager = DLSingleton<AdsManager>.Instance;
                manager.listenerTag_ = tag;
                manager.musicWasOn_ = musicIsOn;
                manager.adPid_ = pid;
                manager.adFinishCallback_ = playVideoFinishedCallback;

                DLSingleton<TTAdController>.Instance.ShowAd(TTAdController.AD_TYPE_REWARD, tag, null);

                return true;
            }

            return false;
        }, ()=> {
            UICaller.SHOW_TIP(UICaller.TipType.onlyTip, ScriptLocalization.AdsTimeOut);
        });
    }

    public void DestroyUFO() {
        if (null != UFO) {
            Destroy(UFO.gameObject);
            UFO = null;
        }
    }

    /// <summary>
    /// One tick per second: it draws and advances the UFO wait and spawns a UFO with its offer
    /// type, then ticks the four boost timers. Premium users skip the last three.
    /// </summary>
    void AdsTimeSub() {
        if (Time.timeScale < 0.1f) {
            return;
        }
        
        // freeUFO still holds the state of the UFO just spawned, so the wait after a free UFO is
        // halved. Otherwise losses shorten it: 2 losses turn 400 into 200, and 5 losses give 0.2,
        // which is raised to 0.3, so 120. The wait never falls below 10.
        if (nextUFOTime <= 0) {
            nextUFOTime = UnityEngine.Random.Range(ufo_ad_interval - 10, ufo_ad_interval + 20);
            if (FreeUFO) {
                nextUFOTime = nextUFOTime / 2;
            }else {
                int lostCount = SaveData.LOST_COUNT_FOR_UFO.VALUE;
                if (lostCount > 0) {
                    float timeFactor = 1.0f / lostCount;
                    timeFactor = Mathf.Clamp01(timeFactor);
                    if (timeFactor < 0.3f) {
                        timeFactor = 0.3f;
                    }
                    nextUFOTime = (int)(nextUFOTime * timeFactor );
                }
            }
            nextUFOTime = Mathf.Clamp(nextUFOTime, 10, int.MaxValue);
        }
        // The wait only advances while no UFO is flying and the player has reached the required
        // level, so flight time is not counted.
        if (null == UFO && SaveData.MISSION_LEVEL.VALUE >= GameSettings.UFO_SHOW_LEVEL) {
            UFOAdTimer++;
        }
        int leaptUseNumber = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
        // This branch applies to players below the level who have a loss but have never used
        // NUMBER_OF_LEAPT_THROUGH_TIME. After 60 seconds it moves the timer to 3 to 7 ticks short
        // of the spawn and marks the coming UFO as free.
        if (leaptUseNumber == 0 && SaveData.MISSION_LEVEL.VALUE < GameSettings.LEAPT_THROUGH_TIME_NEED_LEVEL && !forceFreeUFO && SaveData.LOST_COUNT_FOR_UFO.VALUE > 0 && UFOAdTimer > 60) {
            forceFreeUFO = true;
            UFOAdTimer = nextUFOTime - UnityEngine.Random.Range(3, 8);
        }
        if (UFOAdTimer >= nextUFOTime) {
            UFOAdTimer = 0;
            nextUFOTime = 0;
            freeUFO = false;

            int todayHadShow = SaveData.FREE_UFO_AMOUNT_PER_DAY.VALUE;

            // A UFO is free when it is forced, when today's count is within the limit and the loss
            // count beats a roll of 1 to 9, or while "exclickufo" is still below 1. With 10 losses
            // the roll check always passes.
            if (forceFreeUFO || (todayHadShow <= ufo_free_amount_per_day && SaveData.LOST_COUNT_FOR_UFO.VALUE > UnityEngine.Random.Range(1, 10))
                || SaveData.GetInt("exclickufo", 0) < 1) {
                forceFreeUFO = false;
                freeUFO = true;
            }

            currentUFOAdType = AdsType.Coin;
            if (freeUFO) {
                int randomAddition = UnityEngine.Random.Range(0, 100);
                // Each boost is offered only while its own timer is out. A roll above 80 is tried
                // first, so 61 to 80 falls through to the second branch.
                if (SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE < 1 && randomAddition > 80) {
                    currentUFOAdType = AdsType.AttackX2;
                }else if(SaveData.ADS_DOUBLE_COIN_TIME.VALUE < 1 && randomAddition > 60) {
                    currentUFOAdType = AdsType.CoinX2;
                }
            } else if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE > 0){
                // A UFO that is not free and appears after the player has used
                // NUMBER_OF_LEAPT_THROUGH_TIME gives Card on a roll of 86 to 99, Gem on 66 to 85,
                // and otherwise stays Coin.
                int randomAddition = UnityEngine.Random.Range(0, 100);
                if (randomAddition > 85) {
                    currentUFOAdType = AdsType.Card;
                }else if (randomAddition > 65) {
                    currentUFOAdType = AdsType.Gem;
                }
            }

            // Flight plan: spawn at x 20, ease to -9.5 over 8.5 seconds, swing between -9.5 and
            // 9.5 twice at 6 seconds per swing, then return to x 20 and be destroyed. y is 8.5
            // when DLUtils.IsDonkeyFace is true, and 7 otherwise.
            int loopCount = 2;
            float eachLoopTime = 6.0f;
            float turnAroundTime = 2.2f;
            float turnAroundPosX = 9.5f;
            float startAndEndPosX = 20.0f;
            float y = DLUtils.IsDonkeyFace ? 8.5f : 7f;
            float comeAndGoBackTime = 8.5f;

            var ufoPrefab = Resources.Load<GameObject>(GameSettings.RES_UFO);
            UFO = GameObject.Instantiate(ufoPrefab, new Vector3(startAndEndPosX, y, 22.0f), Quaternion.identity).GetComponent<Transform>();
            
            var cardIcon = UFO.Find("CardIcon3D");
            if (null != cardIcon) {
                cardIcon.gameObject.SetActive(currentUFOAdType == AdsType.Card);
            }

            // Each leg starts in the previous leg's OnComplete, so the moves run in order.
            // SetUpdate(false) keeps them on scaled time, so the UFO freezes while the game is
            // paused.
            UFO.DOMoveX(-turnAroundPosX, comeAndGoBackTime).SetUpdate(false).SetEase(Ease.OutSine).OnComplete(()=> {
                UFO.DOLocalRotate(new Vector3(0, -90, 0), turnAroundTime).SetUpdate(false).SetEase(Ease.InOutSine);
                bool direction = true;
                UFO.DOMoveX(turnAroundPosX, eachLoopTime).SetUpdate(false).SetEase(Ease.InOutSine).SetLoops(loopCount, LoopType.Yoyo).OnStepComplete(()=>{
                    // direction flips on each yo-yo step, so the Y rotation alternates between 0
                    // and -90 as the UFO reverses.
                    UFO.DOLocalRotate(new Vector3(0, direction ? 0 : -90, 0), turnAroundTime).SetUpdate(false).SetEase(Ease.InOutSine);
                    direction = !direction;
                }).OnComplete(()=>{
                    // DestroyUFO sets UFO back to null, which lets UFOAdTimer resume.
                    UFO.DOMoveX(startAndEndPosX, comeAndGoBackTime).SetUpdate(false).SetEase(Ease.InSine).OnComplete(DestroyUFO);
                });
            });
        }

        // Speed time only counts down while its switch is on, so switching it off keeps the
        // remaining time. While time remains the tip is cleared and false is broadcast each tick;
        // on expiry true is broadcast at once and then every 12 seconds.
        if (SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE > 0) {
            if (SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE) {
                SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE--;
            }
            if (!SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE) {
                SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE = true;
            }
            if (null != adTipTween_speedx2) {
                adTipTween_speedx2.Kill();
                adTipTween_speedx2 = null;
            }
            Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, false);
        } else {
            if (SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE) {
                SaveData.DOUBLE_GAME_SPEED_UNLOCKED.VALUE = false;
            }
            if (null == adTipTween_speedx2) {
                Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, true);
                adTipTween_speedx2 = DOVirtual.DelayedCall(adTipAnimationInterval, () => {
                    Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.SpeedX2, true);
                }, false).SetLoops(-1);
            }
        }

        // Premium users return here: the auto-merge, attack and coin timers below neither count
        // down nor send tips, but the UFO and speed logic above still run.
        if (SaveData.IS_PREMIUM_USER.VALUE) {
            return;
        }

        // Auto-merge follows the speed pattern: it only counts down while AUTO_MERGE_SWITCH is on.
        if (SaveData.ADS_AUTO_MERGE_TIME.VALUE > 0) {
            if (SaveData.AUTO_MERGE_SWITCH.VALUE) {
                SaveData.ADS_AUTO_MERGE_TIME.VALUE--;
            }
            if (!SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE) {
                SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE = true;
            }
            if (null != adTipTween_autoMerge) {
                adTipTween_autoMerge.Kill();
                adTipTween_autoMerge = null;
            }
            Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, false);
        } else {
            if (SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE) {
                SaveData.AUTO_MERGE_SWITCH_UNLOCKED.VALUE = false;
            }
            if (null == adTipTween_autoMerge) {
                Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, true);
                adTipTween_autoMerge = DOVirtual.DelayedCall(adTipAnimationInterval, () => {
                    Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AutoMerge, true);
                }, false).SetLoops(-1);
            }
        }
        
        // Unlike speed and auto-merge, the attack and coin timers count down every tick whatever
        // any switch says.
        if (SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE > 0) {
            SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE--;
            if (!SaveData.ADS_DOUBLE_ATTACK.VALUE) {
                SaveData.ADS_DOUBLE_ATTACK.VALUE = true;
            }
            if (null != adTipTween_attackx2) {
                adTipTween_attackx2.Kill();
                adTipTween_attackx2 = null;
            }
            Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, false);
        } else {
            if (SaveData.ADS_DOUBLE_ATTACK.VALUE) {
                SaveData.ADS_DOUBLE_ATTACK.VALUE = false;
            }
            if (null == adTipTween_attackx2) {
                Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, true);
                adTipTween_attackx2 = DOVirtual.DelayedCall(adTipAnimationInterval, () => {
                    Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.AttackX2, true);
                }, false).SetLoops(-1);
            }
        }

        if (SaveData.ADS_DOUBLE_COIN_TIME.VALUE > 0) {
            SaveData.ADS_DOUBLE_COIN_TIME.VALUE--;
            if (!SaveData.ADS_DOUBLE_COIN.VALUE) {
                SaveData.ADS_DOUBLE_COIN.VALUE = true;
            }
            if (null != adTipTween_coinx2) {
                adTipTween_coinx2.Kill();
                adTipTween_coinx2 = null;
            }
            Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, false);
        } else {
            if (SaveData.ADS_DOUBLE_COIN.VALUE) {
                SaveData.ADS_DOUBLE_COIN.VALUE = false;
            }
            if (null == adTipTween_coinx2) {
                Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, true);
                adTipTween_coinx2 = DOVirtual.DelayedCall(adTipAnimationInterval, () => {
                    Messenger<AdsType, bool>.Broadcast(DLEvents.UI_ADS_TIME_OVER, AdsType.CoinX2, true);
                }, false).SetLoops(-1);
            }
        }
    }

    /// <summary>
    /// When the server answered, the next refresh waits for RemoteUpdateInterval, or 600 if that
    /// key is absent, with a floor of 60; a server value of 30 becomes 60. If the update did not
    /// come from the server, it retries after 60 seconds.
    /// </summary>
    private void OnRemoteSettingsUpdated(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse) {
        int updateInterval = 600;
        string key = "RemoteUpdateInterval";
        if (wasUpdatedFromServer) {
            if (RemoteSettings.HasKey(key)) {
                updateInterval = RemoteSettings.GetInt(key);
            }
        }
        if (updateInterval < 60) {
            updateInterval = 60;
        }
        float nextRequestTime = wasUpdatedFromServer ? updateInterval : 60;
        // Each completion schedules exactly one ForceUpdate, and that update raises Completed
        // again, so a single refresh loop continues.
        DOVirtual.DelayedCall(nextRequestTime, RemoteSettings.ForceUpdate);

        Debug.Log("DLAC +++++ RemoteSettings Was Updated From Server: " + wasUpdatedFromServer);
        Debug.Log("DLAC +++++ RemoteSettings Updated, Next Update Interval: " + nextRequestTime.ToString("#.#") + " Seconds.");
    }

    /// <summary>
    /// Adds one to the saved "exwatchad" counter and broadcasts the new total as the "watch-ad"
    /// game signal. It is called from both the editor path and the SDK path.
    /// </summary>
    private static void OnWatchAd() {
        int amount = SaveData.GetInt("exwatchad", 0);
        amount++;
        SaveData.SetInt("exwatchad", amount);
        Messenger<string, int>.Broadcast(DLEvents.GAME_SIGNAL, "watch-ad", amount);
    }
}
