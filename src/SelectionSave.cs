/*
 * Collects a set of string choices without duplicates and, when saved, hands it to AppManager
 * under saveContainerName.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectionSave : MonoBehaviour
{
    public string saveContainerName;

    private List<string> selection;

    public void Awake()
    {
        selection = new List<string>();
    }

    public void AddDataToSelection(string data)
    {
        // Adding a value already present leaves a single entry.
        if(!selection.Contains(data))
        {
            selection.Add(data);
        }
    }

    public void RemoveDataFromSelection(string data)
    {
        if (selection.Contains(data))
        {
            selection.Remove(data);
        }
    }

    public void ClearSelection()
    {
        selection = new List<string>();
    }

    /// <summary>
    /// Replaces the selection with a single value and saves it at once.
    /// </summary>
    public void SaveOnlyOneData(string data)
    {
        ClearSelection();
        AddDataToSelection(data);

        SaveSelection();
    }

    public void SaveSelection()
    {
        AppManager.Instance.SaveData(saveContainerName, selection);
    }
}
