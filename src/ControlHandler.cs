/*
 * After a quarter-second delay, invokes one of the configured events, chosen by the
 * "SELECTED_CONTROL" value in AppManager's store, or element 0 when nothing is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControlHandler : MonoBehaviour
{
    public static ControlHandler Instance { get; private set; }

    public UnityEngine.Events.UnityEvent[] onSelectedControlActive;

    public void Awake()
    {
        Instance = this;
    }

    public IEnumerator Start()
    {
        yield return new WaitForSeconds(0.25f);
        // The stored value must be a List<string> whose first entry parses as an int index; a
        // saved ["2"] invokes element 2.
        if (AppManager.Instance.LoadData("SELECTED_CONTROL") != null && (AppManager.Instance.LoadData("SELECTED_CONTROL") as List<string>).Count != 0)
            onSelectedControlActive[int.Parse((AppManager.Instance.LoadData("SELECTED_CONTROL") as List<string>)[0])].Invoke();
        else
            onSelectedControlActive[0].Invoke();
    }
}
