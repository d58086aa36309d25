/*
 * Ties a DoozyUI window's animation events to game-wide effects. When the window starts animating
 * in, it blurs the main camera background at the set strength, optionally raises the UI pause flag
 * and hides the buy-cube button. When the window starts animating out, it undoes those steps.
 * OnEnable subscribes the four handlers and OnDisable removes them, so a UIElement must sit on the
 * same GameObject. When windowName is set, each of the four animation stages is also broadcast to
 * tutorial listeners together with this GameObject.
 */
using DG.Tweening;
using DoozyUI;
using LeTai.Asset.TranslucentImage;
using UnityEngine;
using UnityEngine.Events;

public class PauseGameWhenOpenWindow : MonoBehaviour
{
    [SerializeField]
    private bool pauseGameWhenOpen = true;
    [SerializeField]
    private float backgroundStrength = 120;

    [SerializeField]
    private bool hideBuyCubeButton = false;

    [SerializeField]
    private string windowName = null;

    /// <summary>
    /// Resolves a name from the serialized field first, then the UIElement's elementName, else
    /// null; the broadcast handlers below read windowName directly.
    /// </summary>
    private string GetWindowName()
    {
        if (!string.IsNullOrEmpty(windowName))
            return windowName;

        UIElement uiElement = this.GetComponent<UIElement>();
        if (null != uiElement && null != uiElement.elementName)
            return uiElement.elementName;

        return null;
    }

    void OnEnable()
    {
        GetComponent<UIElement>().OnInAnimationsStart.AddListener(OnInAnimationStart_listener);
        GetComponent<UIElement>().OnOutAnimationsStart.AddListener(OnOutAnimationsStart_listener);
        GetComponent<UIElement>().OnInAnimationsFinish.AddListener(OnInAnimationsFinish);
        GetComponent<UIElement>().OnOutAnimationsFinish.AddListener(OnOutAnimationsFinish);
    }

    void OnDisable()
    {
        GetComponent<UIElement>().OnInAnimationsStart.RemoveListener(OnInAnimationStart_listener);
        GetComponent<UIElement>().OnOutAnimationsStart.RemoveListener(OnOutAnimationsStart_listener);
        GetComponent<UIElement>().OnInAnimationsFinish.RemoveListener(OnInAnimationsFinish);
        GetComponent<UIElement>().OnOutAnimationsFinish.RemoveListener(OnOutAnimationsFinish);
    }

    void OnInAnimationStart_listener()
    {
        // The third argument runs the delay on unscaled time, so it still fires when
        // Time.timeScale is 0.
        DOVirtual.DelayedCall(0.001f, delegate ()
        {
            if (hideBuyCubeButton)
                Messenger<bool>.Broadcast(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, false);
        }, true);

        GameManager.MainCamera.GetComponent<TranslucentImageSource>().Strength = backgroundStrength;
        GameManager.MainCamera.GetComponent<TranslucentImageSource>().enabled = true;

        if (pauseGameWhenOpen)
        {
            GameSettings.GAME_PAUSED_UI = true;
        }

        if (!string.IsNullOrEmpty(windowName))
        {
            Messenger<string, GameObject>.Broadcast(TutorialEvents.PANEL_WILL_OPEN, windowName, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnOutAnimationsStart_listener()
    {
        GameManager.MainCamera.GetComponent<TranslucentImageSource>().enabled = false;

        if (pauseGameWhenOpen)
        {
            GameSettings.GAME_PAUSED_UI = false;
        }

        // Restores the button only if this window hid it, mirroring the open step.
        if (hideBuyCubeButton)
            Messenger<bool>.Broadcast(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, true);

        if (!string.IsNullOrEmpty(windowName))
        {
            Messenger<string, GameObject>.Broadcast(TutorialEvents.PANEL_WILL_CLOSE, windowName, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnInAnimationsFinish()
    {
        if (!string.IsNullOrEmpty(windowName))
        {
            Messenger<string, GameObject>.Broadcast(TutorialEvents.PANEL_OPENED, windowName, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnOutAnimationsFinish()
    {
        if (!string.IsNullOrEmpty(windowName))
        {
            Messenger<string, GameObject>.Broadcast(TutorialEvents.PANEL_CLOSED, windowName, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

}
