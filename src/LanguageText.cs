/*
 * Shows objects tagged "ENG" or "FRA" to match the language held in a LanguageSO asset and hides
 * the other set. It reapplies this whenever the asset raises OnLanguageChanged. The tagged objects
 * are gathered once in Start, and FindGameObjectsWithTag returns only active objects, so objects
 * created later or inactive at that moment are never switched.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageText : MonoBehaviour
{
    GameObject[] EnglishTextArray;
    GameObject[] FranceTextArray;

    public LanguageSO LanguageAsset;

    void OnEnable()
    {
        // The listener can fire before Start fills the arrays, which is why SetLanguage checks
        // them for null.
        LanguageAsset.OnLanguageChanged.AddListener(SetLanguage);
    }

    void OnDisable()
    {
        LanguageAsset.OnLanguageChanged.RemoveListener(SetLanguage);
    }

    // Start is called before the first frame update
    void Start()
    {
        EnglishTextArray = GameObject.FindGameObjectsWithTag("ENG");
        FranceTextArray = GameObject.FindGameObjectsWithTag("FRA");
        // Applies the current language once, since the change event may have fired before this
        // object existed.
        SetLanguage();
    }

    void SetLanguage()
    {
        switch (LanguageAsset.CurrentlySelectedLanguage)
        {
            case LanguageSO.Language.English:
                {
                    if (EnglishTextArray != null)
                    {
                        for (int i = 0; i < EnglishTextArray.Length; i++)
                        {
                            EnglishTextArray[i].SetActive(true);
                        }
                    }
                    if (FranceTextArray != null)
                    {
                        for (int i = 0; i < FranceTextArray.Length; i++)
                        {
                            FranceTextArray[i].SetActive(false);
                        }
                    }

                }
                break;
            case LanguageSO.Language.France:
                {
                    if (EnglishTextArray != null)
                    {
                        for (int i = 0; i < EnglishTextArray.Length; i++)
                        {
                            EnglishTextArray[i].SetActive(false);
                        }
                    }
                    if (FranceTextArray != null)
                    {
                        for (int i = 0; i < FranceTextArray.Length; i++)
                        {
                            FranceTextArray[i].SetActive(true);
                        }
                    }

                }
                break;
            // Any other language value leaves every tagged object as it is.
            default:
                break;
        }

    }
}
