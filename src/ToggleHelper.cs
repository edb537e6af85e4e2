/*
 * Links a UI Toggle to two events, one for turning on and one for turning off. The starting state
 * can come from saved data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Toggle))]
public class ToggleHelper : MonoBehaviour
{
    public bool callChangeAtStart;

    public UnityEvent onValueChangeToOn;
    public UnityEvent onValueChangeToOff;

    public string saveContainerName = string.Empty;
    public string condition = string.Empty;

    public void Start()
    {
        Toggle myToggle = GetComponent<Toggle>();
        // Restoring isOn below happens after this listener is added, so a restored change can
        // already raise the on or off event.
        myToggle.onValueChanged.AddListener((bool isOn) => { OnValueChangedAtToggle(isOn); });

        // Both names must be set. The toggle is on when the saved list for saveContainerName
        // contains condition.
        if (condition != string.Empty && saveContainerName != string.Empty)
        {
            if (AppManager.Instance.LoadData(saveContainerName) != null)
            {
                List<string> conditions = AppManager.Instance.LoadData(saveContainerName) as List<string>;
                myToggle.isOn = conditions.Contains(condition);
            }
        }
        // Raises the event for the current state even if nothing changed, so listeners can set
        // themselves up.
        if (callChangeAtStart == true)
        {
            myToggle.onValueChanged.Invoke(myToggle.isOn);
        }
    }

    public void OnValueChangedAtToggle(bool isChangedToOn)
    {
        if (isChangedToOn == true)
        {
            onValueChangeToOn.Invoke();
        }
        else
        {
            onValueChangeToOff.Invoke();
        }
    }
}
