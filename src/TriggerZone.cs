/*
 * Runs groups of UnityEvents when a collider enters or leaves this trigger, each group after its
 * own delay. Colliders are ignored until startDelay seconds of game time have passed, and, when
 * conditionTag is set, colliders with a different tag are ignored too. Each group keeps its own
 * count of accepted triggers, and its CallType compares that count to decide whether to fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]

public class TriggerZone : MonoBehaviour
{
    /// <summary>
    /// A struct, so the counter is changed through the array element; a foreach copy would lose the
    /// increment.
    /// </summary>
    [System.Serializable]
    public struct EventGroup
    {
        public float delay;
        public CallType type;
        public UnityEvent onCall;

        [HideInInspector]
        public int triggerCounter;
    }

    public enum CallType
    {
        Always,
        Never,
        OnlyFirst,
        ExceptForFirst
    }

    /// <summary>
    /// An empty tag accepts every collider.
    /// </summary>
    public string conditionTag;
    public float startDelay;
    public EventGroup[] onEnter;
    public EventGroup[] onExit;

    [HideInInspector]
    public bool triggerForScenarioEvent;

    public void OnTriggerEnter(Collider other)
    {
        if (Time.time < startDelay)
        {
            return;
        }
        if (conditionTag != string.Empty && other.tag != conditionTag)
        {
            return;
        }

        // Set on every accepted enter or exit, whether or not any group fires.
        triggerForScenarioEvent = true;

        for (int i = 0; i < onEnter.Length; i++)
        {
            // The counter goes up for every group, including Never groups, before the type is
            // checked. OnlyFirst fires only on count 1; ExceptForFirst fires on counts 2, 3 and so
            // on.
            onEnter[i].triggerCounter++;

            if (onEnter[i].type == CallType.Never)
            {
                continue;
            }
            else if(onEnter[i].type == CallType.OnlyFirst && onEnter[i].triggerCounter > 1)
            {
                continue;
            }
            else if(onEnter[i].type == CallType.ExceptForFirst && onEnter[i].triggerCounter == 1)
            {
                continue;
            }

            // Each group that fires gets its own coroutine, so groups with different delays run
            // independently.
            StartCoroutine(CallWithDelay(onEnter[i].onCall, onEnter[i].delay));
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter, with separate counters for onExit.
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        if (Time.time < startDelay)
        {
            return;
        }
        if (conditionTag != string.Empty && other.tag != conditionTag)
        {
            return;
        }

        triggerForScenarioEvent = true;

        for (int i = 0; i < onExit.Length; i++)
        {
            onExit[i].triggerCounter++;

            if (onExit[i].type == CallType.Never)
            {
                continue;
            }
            else if (onExit[i].type == CallType.OnlyFirst && onExit[i].triggerCounter > 1)
            {
                continue;
            }
            else if (onExit[i].type == CallType.ExceptForFirst && onExit[i].triggerCounter == 1)
            {
                continue;
            }

            StartCoroutine(CallWithDelay(onExit[i].onCall, onExit[i].delay));
        }
    }

    /// <summary>
    /// A delay of zero still waits until the next frame before invoking.
    /// </summary>
    private IEnumerator CallWithDelay(UnityEvent call, float delay)
    {
        yield return new WaitForSeconds(delay);
        call.Invoke();
    }
}
