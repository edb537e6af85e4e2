/*
 * Collects every ExitSign in the scene at Awake and runs each one's FindExitWayMultiple coroutine
 * at Start and again whenever RecalculateExitSigns is called. It also holds named exit points
 * whose walkable flag can be changed by name. Emission on and off and initialization are passed on
 * to every sign.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExitSignHandler : MonoBehaviour
{
    public static ExitSignHandler Instance { get; private set; }

    public ExitPoint[] exitPoints;

    private ExitSign[] exitSigns;

    [System.Serializable]
    public struct ExitPoint
    {
        public string name;
        public Transform point;
        public bool isWalkable;
        public GameObject[] Obstacles;
    }

    public void Awake()
    {
        Instance = this;
        // Only signs that exist at Awake are included; signs created later are never recalculated.
        exitSigns = FindObjectsOfType<ExitSign>();
    }

    public void Start()
    {
        StartCoroutine(CalculateExitSigns());
    }

    /// <summary>
    /// Writes through the array index so the stored struct changes, not a copy; only the first
    /// match is changed.
    /// </summary>
    public void LockExitPoint(string name)
    {
        for (int i = 0; i < exitPoints.Length; i++)
        {
            if(exitPoints[i].name == name)
            {
                exitPoints[i].isWalkable = false;
                break;
            }
        }
    }

    public void UnlockExitPoint(string name)
    {
        for (int i = 0; i < exitPoints.Length; i++)
        {
            if (exitPoints[i].name == name)
            {
                exitPoints[i].isWalkable = true;
                break;
            }
        }
    }

    public void TurnOnExitSigns()
    {
        for (int i = 0; i < exitSigns.Length; i++)
        {
            exitSigns[i].ExitSignEmissionOn();
        }
    }

    public void TurnOffExitSigns()
    {
        for (int i = 0; i < exitSigns.Length; i++)
        {
            exitSigns[i].ExitSignEmissionOff();
        }
    }

    public void RecalculateExitSigns()
    {
        // Stops the sign searches started by this handler, because they run on this behaviour,
        // before a fresh pass starts.
        StopAllCoroutines();
        StartCoroutine(CalculateExitSigns());
    }

    IEnumerator CalculateExitSigns()
    {
        for (int i = 0; i < exitSigns.Length; i++)
        {
            // Starts one sign's search per frame, so with 10 signs all searches have begun after
            // 10 frames.
            StartCoroutine(exitSigns[i].FindExitWayMultiple());
            yield return null;
        }


    }

    public void SignInitializer()
    {
        for (int i = 0; i < exitSigns.Length; i++)
        {
            exitSigns[i].Initialize();
        }
    }
}
