/*
 * Abstract base giving every risk a start, a terminate and a power-dependency check, plus shared
 * settings.
 */
using UnityEngine;

public abstract class Risk : MonoBehaviour
{
    public bool dependsOnThePower;
    public Transform riskPositionForUser;
    public int riskPriority;

    public abstract void StartRisk();

    public abstract void TerminateRisk();

    public abstract void CheckPowerDependency();
}
