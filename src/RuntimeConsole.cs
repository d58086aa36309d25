/*
 * Exposes static methods as debug console commands while this component exists. Each handler
 * either toggles a scene object or a quality setting, or edits saved values: bonus timers are
 * added to and clamped, currency is added or removed, and a world or level change rewrites save
 * data and then calls ReloadScene, which clears the running mission and shows the scene loader.
 * Autocomplete providers supply preset strings, and the world and level handlers strip dashes from
 * them before parsing.
 */
using System.Collections;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using DoozyUI;
using DG.Tweening;

public class RuntimeConsole : MonoBehaviour
{
    void Awake()
    {
        // Registration is keyed by the type rather than the instance, matching the unregister call
        // in OnDestroy.
        CommandHandlers.RegisterCommandHandlers(typeof(RuntimeConsole));
    }

    void OnDestroy()
    {
        CommandHandlers.UnregisterCommandHandlers(typeof(RuntimeConsole));
    }


    [CommandHandler(Name = "FPS开关：", Description = "在屏幕左上角显示游戏帧率。true:开 false:关")]
    public static void SwitchFPSVisible(bool value)
    {
        // Needs an object tagged UICamera that carries ShowFPS_OnGUI; disabling that component
        // stops both its Update and its OnGUI, so the counter freezes and the label disappears.
        GameObject.FindGameObjectWithTag("UICamera").GetComponent<ShowFPS_OnGUI>().enabled = value;
    }


    /// <summary>
    /// Convert.ToInt32 accepts a leading sign, so "+30" parses to 30 in the timer handlers.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<string> AdsTimePreset()
    {
        return new[]
        {
            "+30", "+100", "+300", "+600",
        };
    }


    [CommandHandler(Name = "自动合并时间增加：", Description = "增加自动合并功能剩余时间，单位：秒")]
    public static void SwitchAutoMerge([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // A non-numeric entry throws in Convert.ToInt32 before anything is saved.
        SaveData.ADS_AUTO_MERGE_TIME.VALUE += System.Convert.ToInt32(value);
        // Clamps to 0 through four times the bonus time; e.g. with a bonus of 300, a current 1100
        // plus 300 gives 1400, stored as 1200, and a negative entry can lower the timer but never
        // below zero.
        SaveData.ADS_AUTO_MERGE_TIME.VALUE = Mathf.Clamp(SaveData.ADS_AUTO_MERGE_TIME.VALUE, 0, DLSingleton<AdsManager>.Instance.ads_auto_merge_bonus_time * 4);
    }


    [CommandHandler(Name = "双倍金币时间增加：", Description = "增加双倍金币功能剩余时间，单位：秒")]
    public static void SwitchDoubleCoin([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp as the auto merge timer, capped at four times the double-coin bonus
        // time.
        SaveData.ADS_DOUBLE_COIN_TIME.VALUE += System.Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_COIN_TIME.VALUE = Mathf.Clamp(SaveData.ADS_DOUBLE_COIN_TIME.VALUE, 0, DLSingleton<AdsManager>.Instance.ads_double_coin_bonus_time * 4);
    }


    [CommandHandler(Name = "双倍攻击时间增加：", Description = "增加双倍攻击功能剩余时间，单位：秒")]
    public static void SwitchDoubleAttack([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp, capped at four times the double-attack bonus time.
        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += System.Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE = Mathf.Clamp(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, 0, DLSingleton<AdsManager>.Instance.ads_double_attack_bonus_time * 4);
    }


    [CommandHandler(Name = "双倍游戏速度时间增加：", Description = "增加双倍游戏速度功能剩余时间，单位：秒")]
    public static void SwitchDoubleGameSpeed([Autocomplete(typeof(RuntimeConsole), nameof(AdsTimePreset))] string value)
    {
        // Same add-then-clamp, capped at four times the double-game-speed bonus time.
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE += System.Convert.ToInt32(value);
        SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE = Mathf.Clamp(SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE, 0, DLSingleton<AdsManager>.Instance.ads_double_game_speed_bonus_time * 4);
    }


    [CommandHandler(Name = "清除游戏存档：", Description = "清除存档后不要关闭该界面，直接关闭游戏再打开。true:确定 false:取消")]
    public static void CLEAR_ALL_SAVE_DATA(bool value)
    {
        if ( value )
        {
            // Wipes every PlayerPrefs key; nothing held in memory is reset here, which is why the
            // description asks for a restart.
            PlayerPrefs.DeleteAll();
        }
    }


    public static System.Collections.Generic.IEnumerable<string> CoinsAmountPreset()
    {
        return new[]
        {
            "-10", "-100", "-1000", "-10000", "-100000", "-1000000",
            "+10", "+100", "+1000", "+10000", "+100000", "+1000000"
        };
    }


    [CommandHandler(Name = "修改金币：", Description = "从选项中选择要增加或减少的金币数量，或者填写一个数字。正数为增加金币，负数为减少金币")]
    public static void ModifyCoin([Autocomplete(typeof(RuntimeConsole), nameof(CoinsAmountPreset))] string value)
    {
        // "-1000" parses to -1000, which goes to CutGold as 1000.
        int i = System.Convert.ToInt32(value);

        // Zero is not positive, so it reaches CutGold as a cut of 0.
        if ( i > 0 )
        {
            SaveData.GOLD.AddGold((uint) i, false, true);
        }
        else
        {
            SaveData.GOLD.CutGold((uint) Mathf.Abs(i), false, true);
        }
    }


    public static System.Collections.Generic.IEnumerable<string> GemsAmountPreset()
    {
        return new[]
        {
            "-10", "-100", "-1000", "-10000",
            "+10", "+100", "+1000", "+10000"
        };
    }


    [CommandHandler(Name = "修改紫宝石：", Description = "从选项中选择要增加或减少的紫宝石数量，或者填写一个数字。正数为增加紫宝石，负数为减少紫宝石")]
    public static void ModifyGem([Autocomplete(typeof(RuntimeConsole), nameof(GemsAmountPreset))] string value)
    {
        // Gems take the signed delta directly, with no clamp.
        SaveData.GEM.VALUE += System.Convert.ToInt32(value);
        // Parses the string a second time, so listeners receive the same signed delta that was
        // added.
        Messenger<int>.Broadcast(DLEvents.ADD_GEM, System.Convert.ToInt32(value));
    }


    public static System.Collections.Generic.IEnumerable<string> WorldPreset()
    {
        return new[]
        {
            "-1-", "-2-", "-3-", "-4-", "-5-",
            "-6-", "-7-", "-8-", "-9-", "-10-",
            "-11-", "-12-"
        };
    }

    [CommandHandler(Name = "修改世界号：", Description = "从选项中选择世界等级，或者填写一个数字。负数或0无效")]
    public static void ModifyWorld([Autocomplete(typeof(RuntimeConsole), nameof(WorldPreset))] string value)
    {
        // Every dash is removed, so "-3-" becomes 3, and a typed "-3" is also read as 3.
        string s = value.Replace("-", "");
        int i = System.Convert.ToInt32(s);

        if ( i > 0 )
        {
            // Captures the world number before it is overwritten, so that value is what gets
            // passed to ReloadScene.
            int currentWorldLevel = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;

            // The saved world number is zero-based: choosing world 1 stores 0.
            int tempWorldLevel = i - 1;
            if ( tempWorldLevel < 0 )
                tempWorldLevel = 0;

            SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = tempWorldLevel;

            // Runs after the new world is saved and before the reload.
            GameSettings.CHECK_LOWER_MISSION_LEVEL();

            ReloadScene(currentWorldLevel);
        }
    }


    /// <summary>
    /// Offers level 1 plus the pair around each tenth level up to 100.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<string> LevelsPreset()
    {
        return new[]
        {
            "-1-",
            "-9-", "-10-",
            "-19-", "-20-",
            "-29-", "-30-",
            "-39-", "-40-",
            "-49-", "-50-",
            "-59-", "-60-",
            "-69-", "-70-",
            "-79-", "-80-",
            "-89-", "-90-",
            "-99-", "-100-"
        };
    }

    [CommandHandler(Name = "修改关卡号：", Description = "从选项中选择关卡等级，或者填写一个数字。负数或0无效")]
    public static void ModifyLevel([Autocomplete(typeof(RuntimeConsole), nameof(LevelsPreset))] string value)
    {
        string s = value.Replace("-", "");
        int i = System.Convert.ToInt32(s);

        if ( i > 0 )
        {
            // Unlike the world number, the level is stored exactly as entered, one-based.
            SaveData.MISSION_LEVEL.VALUE = i;
            // Reloads with the current world unchanged.
            ReloadScene( SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE );
        }
    }


    public static System.Collections.Generic.IEnumerable<string> CardsAmountPreset()
    {
        return new[]
        {
            "1",
            "5", "10", "20", "30", "40", "50"
        };
    }

    [CommandHandler(Name = "添加未翻开的卡片：", Description = "在地图中随机掉落卡片，从选项中选择卡片数量，或者填写一个数字。负数或0无效")]
    public static void AddARandomCard([Autocomplete(typeof(RuntimeConsole), nameof(CardsAmountPreset))] string value)
    {
        int i = System.Convert.ToInt32(value);

        if ( i > 0 )
        {
            var cards = GameSettings.DROP_CARD(false, false, i);

            foreach ( CardsData.Data card in cards )
            {
                // Each dropped card is saved as unopened before its icon is spawned.
                card.isOpened = false;

                SaveData.CARD.SAVE(card);

                // Loads the icon prefab from Resources and instantiates it once per card.
                var card3D = Object.Instantiate(Resources.Load<CardIcon3D>(GameSettings.RES_CARD_ICON3D));

                // The int overload of Random.Range excludes its upper bound, so indices 0 through
                // 10 are chosen and the list needs at least 11 entries.
                var turretContainer = DLSingleton<GameManager>.Instance.CubeManager.ContainerOnTurretList[Random.Range(0, 11)];

                Vector3 fromPos = turretContainer.transform.position;


                card3D.InitializeCard(card, fromPos, GameSettings.CARD_AUTO_PICK_WAIT_TIME, 10f);

                // Reparented only after initialization, under the shared card container.
                card3D.transform.SetParent(DLSingleton<GameManager>.Instance.Card3DContainer);
            }
        }
    }


    [CommandHandler(Name = "速度调节器：", Description = "在屏幕中显示游戏速度调节器。true:开 false:关")]
    public static void ShowSpeedSlider(bool value)
    {
        // Delegates to PlayerController, which owns the slider.
        DLSingleton<PlayerController>.Instance.SwitchSpeedSlider(value);
    }

    static void ReloadScene(int sceneCode)
    {
        // Uses the first element found, so a MissionInfo_Panel in the MainUI category must exist.
        var uiElements = DoozyUI.UIManager.GetUiElements("MissionInfo_Panel", "MainUI");

        uiElements[0].GetComponent<UIMissionInfo>().ResetAllItems(); ///重置mission info item



        DLSingleton<GameManager>.Instance.MissionManager.ClearAllCurrentObject();
        DLSingleton<GameManager>.Instance.MissionManager.ClearGameWinTween();


        ///destroy new bullet
        for ( int i = 0; i < DLSingleton<GameManager>.Instance.BulletContainer.childCount; i++ )
        {
            // Unity defers Destroy to the end of the frame, so childCount does not shrink during
            // this loop and every child is reached.
            GameObject.Destroy(DLSingleton<GameManager>.Instance.BulletContainer.GetChild(i).gameObject);
        }

        DLSingleton<AdsManager>.Instance.DestroyUFO();

        DLSingleton<CacheController>.Instance.DestroyAll();

        UICaller.SHOW_SCENE_LOADER(true);

        // With the double-speed switch on, the stored scale is DOUBLE_GAME_SPEED; otherwise it is
        // 1.
        GameSettings.OLD_TIME_SCALE = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE ? GameSettings.DOUBLE_GAME_SPEED : 1f;
    }

    [CommandHandler(Name = "天气：龙卷风", Description = "在地图中显示龙卷风。true:开 false:关")]
    public static void Weather_Wind(bool value)
    {
        // Each weather and effect handler only toggles one object held by VideoEffectManager, with
        // no other state change.
        DLSingleton<VideoEffectManager>.Instance.wind.SetActive(value);
    }


    [CommandHandler(Name = "天气：落叶", Description = "在地图中显示落叶。true:开 false:关")]
    public static void Weather_Leaves(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.leaves.SetActive(value);
    }


    [CommandHandler(Name = "天气：下雪", Description = "在地图中显示下雪。true:开 false:关")]
    public static void Weather_Snow(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.snow.SetActive(value);
    }


    [CommandHandler(Name = "天气：下雨", Description = "在地图中显示下雨。true:开 false:关")]
    public static void Weather_Rain(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.rain.SetActive(value);
    }


    [CommandHandler(Name = "天气：雾", Description = "在地图中显示雾。true:开 false:关")]
    public static void Weather_Fog(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.fog.SetActive(value);
    }


    [CommandHandler(Name = "特效：萤火虫", Description = "在地图中显示萤火虫。true:开 false:关")]
    public static void EFF_Motes(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.motes.SetActive(value);
    }


    [CommandHandler(Name = "特效：传送门", Description = "在地图中显示传送门。true:开 false:关")]
    public static void EFF_Portal(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.portal.SetActive(value);
    }


    [CommandHandler(Name = "特效：闪电", Description = "在地图中显示闪电。true:开 false:关")]
    public static void EFF_Lightning(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.lightning.SetActive(value);
    }


    [CommandHandler(Name = "特效：喷火器", Description = "在地图中显示喷火器。true:开 false:关")]
    public static void EFF_Flamethrower(bool value)
    {
        DLSingleton<VideoEffectManager>.Instance.flamethrower.SetActive(value);
    }


    [CommandHandler(Name = "开关阴影", Description = "性能测试用。true:开 false:关")]
    public static void TEST_SHADOW(bool value)
    {
        if ( value )
        {
            // A global quality setting, so it affects shadows for every light.
            QualitySettings.shadows = ShadowQuality.HardOnly;
        }
        else
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }

    }



    [CommandHandler(Name = "显示地图", Description = "性能测试用。true:开 false:关")]
    public static void TEST_MAP_MESH(bool value)
    {
        // A path starting with a slash matches only a root-level object named map; if none exists,
        // the command does nothing.
        GameObject map = GameObject.Find("/map");

        if ( null == map )
        {
            return;
        }

        if ( value )
        {
            // Only the renderer is toggled, so the object and its other components stay active.
            map.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            map.GetComponent<MeshRenderer>().enabled = false;
        }
    }


    [CommandHandler(Name = "显示方块", Description = "性能测试用。true:开 false:关")]
    public static void TEST_SHOW_CUBES(bool value)
    {
        foreach ( var cube in DLSingleton<GameManager>.Instance.CubeManager.cubeList )
        {
            // Toggles every cube in the list, active or not.
            cube.gameObject.SetActive(value);
        }
    }
}
