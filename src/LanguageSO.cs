/*
 * Language setting stored as an asset and shared by whatever references it. Changing it through
 * the property, or through the two setter methods, raises OnLanguageChanged so listeners can
 * refresh.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Scriptable Objects/LanguageSO")]
public class LanguageSO : ScriptableObject
{
    public enum Language
    {
        English,
        France
    }

    /// <summary>
    /// The field is private and not serialized, so it starts at English, the enum's first value.
    /// </summary>
    private Language currentlySelectedLanguage;

    public Language CurrentlySelectedLanguage
    {
        get { return currentlySelectedLanguage; }
        // The setter fires the event on every assignment, even when the value stays the same.
        set 
        {
            currentlySelectedLanguage = value;
            OnLanguageChanged.Invoke();
            Debug.Log("Language set to " + currentlySelectedLanguage);
        }
    }

    public UnityEvent OnLanguageChanged;

    public void SetLanguageENG()
    {
        CurrentlySelectedLanguage = Language.English;
    }

    public void SetLanguageFRA()
    {
        CurrentlySelectedLanguage = Language.France;
    }
}
