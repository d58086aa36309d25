// Stand-in for DoozyUI: UIToggle and UIButton, wrappers of the Unity UI Toggle and Button on the same object.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DoozyUI
{
    // A click that turns the Toggle on raises OnClickToggleOn, one that turns it off OnClickToggleOff.
    // Setting IsOn changes the Toggle without raising them.
    public class UIToggle : MonoBehaviour
    {
        public UnityEvent OnClickToggleOn = new UnityEvent();
        public UnityEvent OnClickToggleOff = new UnityEvent();

        bool settingIsOn;

        public Toggle Toggle
        {
            get { return GetComponent<Toggle>(); }
        }

        public bool IsOn
        {
            get { return Toggle.isOn; }
            set
            {
                settingIsOn = true;
                Toggle.isOn = value;
                settingIsOn = false;
            }
        }

        void Awake()
        {
            Toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        void OnToggleValueChanged(bool isOn)
        {
            if (settingIsOn) return;
            if (isOn)
                OnClickToggleOn.Invoke();
            else
                OnClickToggleOff.Invoke();
        }
    }

    public class UIButton : MonoBehaviour
    {
        public Button Button
        {
            get { return GetComponent<Button>(); }
        }

        public bool Interactable
        {
            get { return Button.interactable; }
            set { Button.interactable = value; }
        }
    }
}
