/*
 * UI callbacks that store index 0 or 1 in AppManager's shared selectedLanguage.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public void SetLanguageENG()
    {
        AppManager.Instance.selectedLanguage = 0;
    }

    public void SetLanguageFRA()
    {
        AppManager.Instance.selectedLanguage = 1;
    }
}
