/*
 * Keeps at least one toggle of the group on: turning off the last one turns all of them back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleHandler : MonoBehaviour
{
    public Toggle [] toggles;

    public void CheckToggleCount(bool isOn)
    {
        if(isOn)
        {
            return;
        }
        
        foreach(Toggle currentToggle in toggles)
        {
            if(currentToggle.isOn)
            {
                return;
            }
        }

        foreach (Toggle currentToggle in toggles)
        {
            // Each assignment fires onValueChanged with true, which returns at once, so this does
            // not recurse.
            currentToggle.isOn = true;
        }
    }

    public void Start()
    {
        foreach (Toggle currentToggle in toggles)
        {
            currentToggle.onValueChanged.AddListener((bool isOn)  =>
            {
                CheckToggleCount(isOn);
            });
        }
    }
}
