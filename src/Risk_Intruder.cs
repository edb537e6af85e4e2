/*
 * Plays random intruder sounds at random intervals while running. routineIntruder is non-null only
 * while the loop runs, so a repeated start does nothing, and terminate or the power check stops
 * the loop and every source.
 */
using System.Collections;
using UnityEngine;

public class Risk_Intruder : Risk
{
    public AudioSource [] soundSource;
    public float soundDelayMin;
    public float soundDelayMax;

    private Coroutine routineIntruder;

    public override void StartRisk()
    {
        if (routineIntruder != null)
        {
            return;
        }

        routineIntruder = StartCoroutine(IntruderSounds());
    }

    public override void TerminateRisk()
    {
        if (routineIntruder == null)
        {
            return;
        }

        StopCoroutine(routineIntruder);
        routineIntruder = null;

        for (int i = 0; i < soundSource.Length; i++)
        {
            soundSource[i].Stop();
        }
    }

    public override void CheckPowerDependency()
    {
        if(!dependsOnThePower || routineIntruder == null)
        {
            return;
        }

        StopCoroutine(routineIntruder);
        routineIntruder = null;

        for (int i = 0; i < soundSource.Length; i++)
        {
            soundSource[i].Stop();
        }
    }

    private IEnumerator IntruderSounds()
    {
        while (true)
        {
            int soundIndex = -1;

            // Retries once per frame until it picks a source that is not playing; while all are
            // busy it keeps waiting.
            while (soundIndex == -1 || soundSource[soundIndex].isPlaying)
            {
                soundIndex = Random.Range(0, soundSource.Length);
                yield return null;
            }

            soundSource[soundIndex].Play();

            // Float Random.Range includes both ends: min 2, max 5 waits 2 to 5 s after starting a
            // clip.
            yield return new WaitForSeconds(Random.Range(soundDelayMin, soundDelayMax));
        }
    }
}
