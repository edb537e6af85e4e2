using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders probes nearest first by distance to a fixed point.
/// </summary>
public class ReflectionProbeComparer : IComparer<ReflectionProbe>
{
    private readonly Vector3 referencePos;

    public ReflectionProbeComparer(Vector3 referencePos)
    {
        this.referencePos = referencePos;
    }

    public int Compare(ReflectionProbe a, ReflectionProbe b)
    {
        // These are plain distances despite the names; ordering would be the same with squared
        // distance.
        float lhsSqrDistance = Vector3.Distance(a.transform.position, referencePos);
        float rhsSqrDistance = Vector3.Distance(b.transform.position, referencePos);
        return lhsSqrDistance.CompareTo(rhsSqrDistance);
    }
}
