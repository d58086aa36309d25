/*
 * Gates a cheat action behind a typed password. Initializ stores the expected password and the
 * success callback, then activates the panel, which wires the buttons in OnEnable. A matching
 * entry runs the callback and closes the panel. CloseTip clears the stored state and deactivates
 * the panel, and OnDisable removes the button listeners so repeated showings never stack them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

// ###################################################################################################################
// The user must enter a password to execute the function. It used for cheats system.
// ###################################################################################################################
public class PasswordConfirmTip : MonoBehaviour
{
    string password="";

    UnityEvent confirmEvent;//confirm button click event.

    [SerializeField]
    Button confirmButton;
    [SerializeField]
    Button cancelButton;
    [SerializeField]
    Text tipText;
    [SerializeField]
    InputField inputText;

    public void Initializ(string password, UnityAction callbackIfSuccess)
    {
        this.password = password;

        // Each call creates a fresh event holding just this callback, so earlier callers never run
        // again.
        confirmEvent = new UnityEvent();
        confirmEvent.AddListener(callbackIfSuccess);

        gameObject.SetActive(true);
    }

    void OnEnable()
    {
        confirmButton.onClick.AddListener(ClickedConfirmButton);
        cancelButton.onClick.AddListener(CloseTip);
    }

    void OnDisable()
    {
        confirmButton.onClick.RemoveListener(ClickedConfirmButton);
        cancelButton.onClick.RemoveListener(CloseTip);
    }

    void ClickedConfirmButton()
    {
        // Empty input only shows a prompt; otherwise the comparison is exact and case-sensitive.
        if(inputText.text.Length == 0)
        {
            tipText.text = "Password is required.";
            return;
        }

        if (inputText.text == password)
        {
            if(null!=confirmEvent)
            {
                confirmEvent.Invoke();
            }

            CloseTip();
        }
        else
        {
            Debug.Log("DLAC +++++ Enter the wrong password.");

            tipText.text = "Password is wrong.";
        }
    }

    void CloseTip()
    {
        password = "";
        tipText.text = "";
        confirmEvent = null;

        gameObject.SetActive(false);
    }
}
