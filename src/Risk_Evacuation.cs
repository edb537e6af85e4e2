/*
 * Plays the evacuation clip on every listed speaker at start. All speakers stop on terminate, or
 * on the power check when dependsOnThePower is set.
 */
using UnityEngine;

public class Risk_Evacuation : Risk
{
    public AudioSource[] speakers;
    public AudioClip clipEvacuation;

    public override void StartRisk()
    {
        for(int i = 0; i < speakers.Length; i ++)
        {
            // The clip is assigned on each start, replacing whatever the speaker held.
            speakers[i].clip = clipEvacuation;
            speakers[i].Play();
        }
    }

    public override void TerminateRisk()
    {
        for (int i = 0; i < speakers.Length; i++)
        {
            speakers[i].Stop();
        }
    }

    public override void CheckPowerDependency()
    {
        if (!dependsOnThePower)
        {
            return;
        }

        for (int i = 0; i < speakers.Length; i++)
        {
            speakers[i].Stop();
        }
    }
}
