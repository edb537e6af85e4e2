/*
 * Scenario data authored as an asset. It holds a start point group name, an ordered array of timed
 * events, and an integer array. Each event can name sub-scenarios that are tied to condition
 * names, so scenarios can nest. The shown code only defines this data and does not run it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewScenario", menuName = "DALLATIA/Scenario", order = 128)]
public class Scenario : ScriptableObject
{
    [System.Serializable]
    public struct ConditionEvent
    {
        public string conditionName;
        public Scenario SubScenario;
    }

    [System.Serializable]
    public struct ScenarioEvent
    {
        public string name;

        /// <summary>
        /// The names suggest the delay is picked between these two bounds, but that logic is not in
        /// this code.
        /// </summary>
        public float eventDelayMin;
        public float eventDelayMax;

        public string eventTriggerCondition;

        public ScenarioEventType eventType;

        public string[] eventMessageParameters;

        public ConditionEvent[] condition;
    }

    public enum ScenarioEventType
    {
        Power_On,
        Power_Off,
        Warning_On,
        Warning_Off,
        ExitSign_On,
        ExitSign_Off,
        ExitSign_Recalculation,

        Exit_Lock,
        Exit_Unlock,

        Door_Lock,   
        Door_Unlock,

        Risk,
        RiskTerminate,

        Extinguisher
    }

    public string startPointGroupName;
    public ScenarioEvent[] scenarioEvents;
    public int[] WrongTurnInitID;
}
