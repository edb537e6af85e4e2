using System;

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

    public void Awake() {
        Instance = this;
    }

    public void StartSelectedRisk(string name) {
        for (int i = 0; i < riskGroups.Length; i++) {
            if (riskGroups[i].name == name) {
                riskGroups[i].risk.StartRisk();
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
                // Priority resets to 0 only when the terminated risk is the one being tracked.
                // Ending any other risk leaves the main position as it is.
                if(riskGroups[i].risk.riskPositionForUser != null && mainRiskPosition == riskGroups[i].risk.riskPositionForUser) {
                    mainRiskPosition = null;
                    currentRiskPriority = 0;
                }
                return;
            }
        }
    }

    public void CheckPowerDependentRisks() {
        for (int i = 0; i < riskGroups.Length; i++) {
            riskGroups[i].risk.CheckPowerDependency();
        }
    }

    public Transform GetMainRiskPosition() {
        return mainRiskPosition;
    }
}
