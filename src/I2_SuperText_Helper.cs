/*
 * Copies the translation of a sibling Localize component's term into a sibling SuperTextMesh when
 * enabled, and again on each localization event; OnDisable unsubscribes so disabled objects stop
 * updating.
 */
using I2.Loc;
using UnityEngine;

public class I2_SuperText_Helper : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<SuperTextMesh>().text = LocalizationManager.GetTermTranslation(GetComponent<Localize>().Term);

        LocalizationManager.OnLocalizeEvent += OnChangeLanguage_Listener;
    }

    void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= OnChangeLanguage_Listener;
    }

    private void OnChangeLanguage_Listener()
    {
        GetComponent<SuperTextMesh>().text = LocalizationManager.GetTermTranslation(GetComponent<Localize>().Term);
    }
}
