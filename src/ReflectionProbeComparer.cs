/*
 * Compares reflection probes by their distance from a fixed reference position, so sorting with it
 * puts the nearest probes first; equal distances compare as equal.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReflectionProbeComparer : IComparer<ReflectionProbe>
{
    private readonly Vector3 referencePos;

    public ReflectionProbeComparer(Vector3 referencePos)
    {
        this.referencePos = referencePos;
    }

    public int Compare(ReflectionProbe a, ReflectionProbe b)
    {
        float lhsDistance = Vector3.Distance(a.transform.position, referencePos);
        float rhsDistance = Vector3.Distance(b.transform.position, referencePos);
        return lhsDistance.CompareTo(rhsDistance);
    }
}
