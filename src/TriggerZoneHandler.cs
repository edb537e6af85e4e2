/*
 * Finds trigger zones by group name so scenarios can clear and poll each zone's
 * triggerForScenarioEvent flag.
 */
using System;

using UnityEngine;

public class TriggerZoneHandler : MonoBehaviour {
    [Serializable]
    public struct TriggerZoneGroup {
        public string name;
        public TriggerZone zone;
    }

    public TriggerZoneGroup[] zoneGroups;

    public static TriggerZoneHandler Instance { get; private set; }

    private Transform mainRiskPosition;
    private int currentRiskPriority;

    public void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Clears the flag on every group with this name, not only the first.
    /// </summary>
    public void ClearTriggerFlag(string name) {
        foreach (var triggerZone in zoneGroups) {
            if(triggerZone.name != name) {
                continue;
            }
            triggerZone.zone.triggerForScenarioEvent = false;
        }
    }

    /// <summary>
    /// Returns the flag of the first group with this name, and false when no group matches.
    /// </summary>
    public bool HasTriggerFlag(string name) {
        foreach (var triggerZone in zoneGroups) {
            if (triggerZone.name != name) {
                continue;
            }
            return triggerZone.zone.triggerForScenarioEvent;
        }
        return false;
    }
}
