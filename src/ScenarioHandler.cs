/*
 * Picks one scenario at random from the active entries, optionally filtered by a name list and
 * mode saved through AppManager, then plays its events in order as a coroutine. Each event waits a
 * random delay and may wait for a named trigger zone flag. It may also branch into a subscenario
 * chosen by whichever condition zone fires first. Playing an event hands it to the light, exit
 * sign, door, risk or extinguisher handler for its type through their Instance properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class ScenarioHandler : MonoBehaviour {

    [Serializable]
    public enum ScenarioType {
        /// <summary>
        /// Undefinied as the selected mode accepts entries of every type.
        /// </summary>
        Undefinied, Standard, Matrix
    }

    [Serializable]
    public struct ScenarioSelection {
        public string name;
        public Scenario scenario;
        public ScenarioType type;
        /// <summary>
        /// Comes from the Inspector and is overwritten in Start when filtering runs; only active
        /// entries can be chosen.
        /// </summary>
        public bool isActive;
    }

    public bool scenarioFiltering;
    public ScenarioSelection[] possibleScenarios;

    public UnityEvent onFirstRiskStarted;

    public static ScenarioHandler Instance { get; private set; }

    /// <summary>
    /// Stays null until SelectScenario picks a scenario.
    /// </summary>
    internal Scenario activeScenario;

    /// <summary>
    /// Holds the type of the first entry that holds the chosen scenario.
    /// </summary>
    public ScenarioType CurrentlySelectedMode;

    /// <summary>
    /// Makes onFirstRiskStarted fire once per handler.
    /// </summary>
    private bool isFirstRiskStarted = false;

    public void Awake() {
        Instance = this;
    }

    public void Start() {
        // Filtering runs only when it is enabled and a saved name list exists; otherwise the
        // Inspector's isActive values stand.
        if (scenarioFiltering && AppManager.Instance.LoadData("SELECTED_SCENARIOS") != null) {
            List<string> selectedScenarios = AppManager.Instance.LoadData("SELECTED_SCENARIOS") as List<string>;

            // A missing mode, or a value other than STANDARD or MATRIX, leaves Undefinied, which
            // lets every type through.
            ScenarioType selectedType = ScenarioType.Undefinied;
            if (AppManager.Instance.LoadData("SELECTED_SCENARIO_MODE") != null) {
                // Only the first string of the saved mode list is read.
                switch ((AppManager.Instance.LoadData("SELECTED_SCENARIO_MODE") as List<string>)[0]) {
                    case "STANDARD":
                        selectedType = ScenarioType.Standard;
                        break;
                    case "MATRIX":
                        selectedType = ScenarioType.Matrix;
                        break;
                }
            }

            for (int i = 0; i < possibleScenarios.Length; i++) {
                bool isFilterValid = selectedScenarios.Contains(possibleScenarios[i].name);
                bool isTypeValid = (selectedType == possibleScenarios[i].type || selectedType == ScenarioType.Undefinied);

                // For example, with saved names A and B and mode MATRIX, a Standard entry A
                // becomes inactive and a Matrix entry B becomes active.
                possibleScenarios[i].isActive = isFilterValid && isTypeValid;
            }
        }

        SelectScenario();
    }

    private void SelectScenario() {
        List<Scenario> activeScenarios = new List<Scenario>();
        for (int i = 0; i < possibleScenarios.Length; i++) {
            if (possibleScenarios[i].isActive) {
                activeScenarios.Add(possibleScenarios[i].scenario);
            }
        }

        // With no active entries nothing plays and activeScenario stays null.
        if (activeScenarios.Count == 0) {
            return;
        }

        // The integer overload excludes its upper bound, so the index runs from 0 to Count minus
        // 1.
        int selectedScenario = UnityEngine.Random.Range(0, activeScenarios.Count);
        for (int i = 0; i < possibleScenarios.Length; i++) {
            // If several entries hold the same Scenario, the first one's type is taken.
            if (possibleScenarios[i].scenario == activeScenarios[selectedScenario]) {
                CurrentlySelectedMode = possibleScenarios[i].type;
                break;
            }
        }

        activeScenario = activeScenarios[selectedScenario];

        // A null or eventless scenario logs a warning and stops before exit signs are set up or
        // playback starts.
        if(activeScenario == null || activeScenario.scenarioEvents.Length == 0) {
            Debug.LogWarning("Missing events at active scenario!");
            return;
        }

        ExitSignHandler.Instance.SignInitializer();
        StartCoroutine(PlayActiveScenario());
    }

    private IEnumerator PlayActiveScenario() {
        // An empty group name leaves the player at its current position.
        if(activeScenario.startPointGroupName != string.Empty) {
            StartPointHandler.Instance.SelectStartPoint(activeScenario.startPointGroupName);
        }

        for (int i = 0; i < activeScenario.scenarioEvents.Length; i++) {
            var scenarioEvent = activeScenario.scenarioEvents[i];

            // The float overload includes both bounds; for example, 2 and 5 give a delay from 2 to
            // 5 seconds, and equal values give a fixed delay.
            yield return new WaitForSeconds(UnityEngine.Random.Range(scenarioEvent.eventDelayMin, scenarioEvent.eventDelayMax));
            // Without a TriggerZoneHandler, trigger and branch conditions are skipped and the
            // event plays right after its delay.
            if(TriggerZoneHandler.Instance == null) {
                PlayActiveScenarioEvent(scenarioEvent);
                yield return null;
                continue;
            }

            if (!string.IsNullOrEmpty(scenarioEvent.eventTriggerCondition)) {
                // Clearing first means only a zone triggered from now on releases the event, not
                // one triggered earlier.
                TriggerZoneHandler.Instance.ClearTriggerFlag(scenarioEvent.eventTriggerCondition);
                // Polls once per frame; HasTriggerFlag returns false for a name no zone group has,
                // so playback then waits here for good.
                while (!TriggerZoneHandler.Instance.HasTriggerFlag(scenarioEvent.eventTriggerCondition)) {
                    yield return null;
                }
            }

            // A null condition array, like an empty one, plays the event itself; a non-empty array
            // replaces it with a subscenario.
            if (scenarioEvent.condition == null) {
                PlayActiveScenarioEvent(scenarioEvent);
            }
            else if(scenarioEvent.condition.Length > 0) {
                for (int j = 0; j < scenarioEvent.condition.Length; j++) {
                    // All condition flags are cleared first so that earlier triggers do not count.
                    TriggerZoneHandler.Instance.ClearTriggerFlag(scenarioEvent.condition[j].conditionName);
                }

                bool hasBeenTriggered = false;
                int activeConditionIndex = -1;
                while (!hasBeenTriggered) {
                    // Conditions are checked in array order, so when several are set in the same
                    // frame the lowest index wins.
                    for (int j = 0; j < scenarioEvent.condition.Length; j++) {
                        hasBeenTriggered = TriggerZoneHandler.Instance.HasTriggerFlag(scenarioEvent.condition[j].conditionName);
                        if (hasBeenTriggered) {
                            activeConditionIndex = j;
                            break;
                        }
                    }
                    // The loop yields on every pass, including the one that finds a match, so the
                    // subscenario starts one frame later.
                    yield return null;
                }
                // The event's own type is not played; the subscenario runs to its end before the
                // next main event.
                yield return StartCoroutine(PlaySubscenario(scenarioEvent.condition[activeConditionIndex].SubScenario));
            }
            else {
                PlayActiveScenarioEvent(scenarioEvent);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same delay and trigger wait as the main loop, but ignores condition branches and
    /// plays every event directly.
    /// </summary>
    private IEnumerator PlaySubscenario(Scenario subscenario) {
        for (int i = 0; i < subscenario.scenarioEvents.Length; i++) {
            var scenarioEvent = subscenario.scenarioEvents[i];

            yield return new WaitForSeconds(UnityEngine.Random.Range(scenarioEvent.eventDelayMin, scenarioEvent.eventDelayMax));

            if (!string.IsNullOrEmpty(scenarioEvent.eventTriggerCondition)) {
                TriggerZoneHandler.Instance.ClearTriggerFlag(scenarioEvent.eventTriggerCondition);
                while (!TriggerZoneHandler.Instance.HasTriggerFlag(scenarioEvent.eventTriggerCondition)) {
                    yield return null;
                }
            }

            PlayActiveScenarioEvent(scenarioEvent);
            yield return null;
        }
    }

    private void PlayActiveScenarioEvent(Scenario.ScenarioEvent activeScenarioEvent) {
        // An event missing a required parameter logs a warning and returns without changing
        // anything.
        switch (activeScenarioEvent.eventType) {
            case Scenario.ScenarioEventType.Power_On:
                LightHandler.Instance.SimulatePowerOn();
                break;
            case Scenario.ScenarioEventType.Power_Off:
                LightHandler.Instance.SimulatePowerOff();
                // After the lights go dark, RiskHandler checks which running risks depend on
                // power.
                RiskHandler.Instance.CheckPowerDependentRisks();
                break;
            case Scenario.ScenarioEventType.Warning_On:
                LightHandler.Instance.SimulateWarningOn();
                break;
            case Scenario.ScenarioEventType.Warning_Off:
                LightHandler.Instance.SimulateWarningOff();
                break;
            case Scenario.ScenarioEventType.ExitSign_On:
                ExitSignHandler.Instance.TurnOnExitSigns();
                break;
            case Scenario.ScenarioEventType.ExitSign_Off:
                ExitSignHandler.Instance.TurnOffExitSigns();
                break;
            case Scenario.ScenarioEventType.ExitSign_Recalculation:
                ExitSignHandler.Instance.RecalculateExitSigns();
                break;
            case Scenario.ScenarioEventType.Exit_Lock:
                if(activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Exit lock event need parameter!");
                    return;
                }
                // The first parameter is passed on as the exit point's name.
                ExitSignHandler.Instance.LockExitPoint(activeScenarioEvent.eventMessageParameters[0]);
                break;
            case Scenario.ScenarioEventType.Exit_Unlock:
                if (activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Exit lock event need parameter!");
                    return;
                }
                ExitSignHandler.Instance.UnlockExitPoint(activeScenarioEvent.eventMessageParameters[0]);
                break;
            case Scenario.ScenarioEventType.Door_Lock:
                if (activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Door lock event need parameter!");
                    return;
                }
                // One parameter locks by name only; with two or more, the second is read with
                // int.Parse, which throws FormatException on non-numeric text, and any further
                // parameters are ignored.
                if (activeScenarioEvent.eventMessageParameters.Length < 2) {
                    DoorHandler.Instance.LockDoor(activeScenarioEvent.eventMessageParameters[0]);
                } else {
                    DoorHandler.Instance.LockDoor(activeScenarioEvent.eventMessageParameters[0], int.Parse(activeScenarioEvent.eventMessageParameters[1]));
                }
                break;
            case Scenario.ScenarioEventType.Door_Unlock:
                if (activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Door unlock event need parameter!");
                    return;
                }
                DoorHandler.Instance.UnlockDoor(activeScenarioEvent.eventMessageParameters[0]);
                break;
            case Scenario.ScenarioEventType.Risk:
                if (activeScenarioEvent.eventMessageParameters.Length<1) {
                    Debug.LogWarning("Risk event need parameter!");
                    return;
                }
                RiskHandler.Instance.StartSelectedRisk(activeScenarioEvent.eventMessageParameters[0]);
                // onFirstRiskStarted fires after the first Risk event only; later Risk events do
                // not fire it.
                if (!isFirstRiskStarted) {
                    onFirstRiskStarted.Invoke();
                    isFirstRiskStarted = true;
                }
                break;
            case Scenario.ScenarioEventType.RiskTerminate:
                if (activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Risk terminate event need parameter!");
                    return;
                }
                RiskHandler.Instance.TerminateSelectedRisk(activeScenarioEvent.eventMessageParameters[0]);
                break;
            case Scenario.ScenarioEventType.Extinguisher:
                if (activeScenarioEvent.eventMessageParameters.Length < 1) {
                    Debug.LogWarning("Extinguisher event need parameter!");
                    return;
                }
                ExtinguisherHandler.Instance.SimulateExtinguisher(activeScenarioEvent.eventMessageParameters[0]);
                break;
            // Any event type without a case here only logs a warning.
            default:
                Debug.LogWarning("Can't cast scenario event!");
                break;
        }
    }
}
