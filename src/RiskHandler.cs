using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Looks up risks by name and tracks the position of the highest-priority running risk that has a
/// user position.
/// </summary>
public class RiskHandler : MonoBehaviour {

    [Serializable]
    public struct RiskGroup {
        public string name;
        public Risk risk;
    }

    public RiskGroup[] riskGroups;

    public static RiskHandler Instance { get; private set; }

    private Transform mainRiskPosition;
    private int currentRiskPriority;
    private readonly List<Risk> runningRisks = new List<Risk>();

    public void Awake() {
        Instance = this;
    }

    public void StartSelectedRisk(string name) {
        for (int i = 0; i < riskGroups.Length; i++) {
            if (riskGroups[i].name == name) {
                riskGroups[i].risk.StartRisk();
                runningRisks.Remove(riskGroups[i].risk);
                runningRisks.Add(riskGroups[i].risk);
                // A later risk with equal priority replaces the earlier one because the comparison
                // is >=. Risks without a position never change the tracked one.
                if (riskGroups[i].risk.riskPositionForUser != null && riskGroups[i].risk.riskPriority >= currentRiskPriority) {
                    mainRiskPosition = riskGroups[i].risk.riskPositionForUser;
                    currentRiskPriority = riskGroups[i].risk.riskPriority;
                }
                // Only the first group with a matching name is started, and unknown names do
                // nothing.
                return;
            }
        }
    }

    public void TerminateSelectedRisk(string name) {
        for (int i = 0; i < riskGroups.Length; i++) {
            if (riskGroups[i].name == name) {
                riskGroups[i].risk.TerminateRisk();
                runningRisks.Remove(riskGroups[i].risk);
                // Ending the tracked risk hands the main position to the running risks; ending any
                // other risk leaves the main position as it is.
                if(riskGroups[i].risk.riskPositionForUser != null && mainRiskPosition == riskGroups[i].risk.riskPositionForUser) {
                    mainRiskPosition = null;
                    currentRiskPriority = 0;
                    TrackRunningRisks();
                }
                return;
            }
        }
    }

    public void CheckPowerDependentRisks() {
        for (int i = 0; i < riskGroups.Length; i++) {
            riskGroups[i].risk.CheckPowerDependency();
            // A risk stopped by the power loss no longer runs, and if tracked it hands over too.
            if (riskGroups[i].risk.dependsOnThePower && runningRisks.Remove(riskGroups[i].risk) && mainRiskPosition == riskGroups[i].risk.riskPositionForUser) {
                mainRiskPosition = null;
                currentRiskPriority = 0;
                TrackRunningRisks();
            }
        }
    }

    /// <summary>
    /// Tracks the highest-priority running risk with a position; of equal ones the latest started.
    /// </summary>
    private void TrackRunningRisks() {
        foreach (Risk risk in runningRisks) {
            if (risk.riskPositionForUser != null && risk.riskPriority >= currentRiskPriority) {
                mainRiskPosition = risk.riskPositionForUser;
                currentRiskPriority = risk.riskPriority;
            }
        }
    }

    public Transform GetMainRiskPosition() {
        return mainRiskPosition;
    }
}
