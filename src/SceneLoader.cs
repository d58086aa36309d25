/*
 * Boot-time loader that resets time scaling, sets DOTween and frame-rate limits, shows the app
 * version, then fills a progress bar over one second for the level chosen by
 * GET_SCENE_AND_WAY_CODE.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    public EnergyBar bar;
    public Text appVersionLabel;

    void Awake()
    {
        GameSettings.baseTimeScale = 1.0f;

        DOTween.SetTweensCapacity(280, 80);
        Application.targetFrameRate = 60;
        Time.timeScale = 1.0f * GameSettings.baseTimeScale;
        appVersionLabel.text = "v " + Application.version;
        bar.SetValueCurrent(0);
    }

    void Start()
    {
        LoadLevel(GameSettings.GET_SCENE_AND_WAY_CODE().Item1, false);
    }

    public void LoadLevel(int value, bool ignoreTimeScale)
    {
        Debug.Log("DLAC +++++ Start Load Scene: "+value);

        bar.SetValueCurrent(0);
        // Sends a DoozyUI game event named after the level, for example 3 gives LoadLevel_3.
        DoozyUI.UIManager.SendGameEvent("LoadLevel_"+value);

        DOTween.To(() => bar.valueCurrent, x => bar.valueCurrent = x, 100, 1.0f)
            .SetEase(Ease.OutExpo)
            .OnUpdate(() => {
            })
            .SetUpdate(ignoreTimeScale)
            .OnComplete(() => {
                // Once the bar fills, double speed is applied only if the saved switch is on and
                // no UI window has paused the game.
                if (SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE && !GameSettings.GAME_PAUSED_UI)
                    Time.timeScale = GameSettings.DOUBLE_GAME_SPEED * GameSettings.baseTimeScale;
            });
    }

    public void UnloadLevel()
    {
        DoozyUI.UIManager.StopMusic();
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
    }
}
