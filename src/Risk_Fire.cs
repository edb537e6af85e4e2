/*
 * Shows a fire as particles, a collider and a sound that fades in and out. Terminating and the
 * power check both stop emission, disable the collider and fade the sound to silence.
 */
using System.Collections;
using UnityEngine;

public class Risk_Fire : Risk
{
    public ParticleSystem[] particlesFire;
    public AudioSource soundSource;
    public float soundFadeSpeed;
    public Collider fireCollider;

    public void Start()
    {
       soundSource.volume = 0.0f;
    }

    public override void StartRisk()
    {
        for(int i = 0; i < particlesFire.Length; i ++)
        {
            // true also plays child particle systems.
            particlesFire[i].Play(true);
        }

        fireCollider.enabled = true;
        // Stopping any running fade first keeps a fade-in and a fade-out from fighting over the
        // volume.
        StopAllCoroutines();
        StartCoroutine(FadeSounds(1.0f));
    }

    public override void TerminateRisk()
    {
        for (int i = 0; i < particlesFire.Length; i++)
        {
            // StopEmitting lets live particles finish instead of clearing them.
            particlesFire[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        fireCollider.enabled = false;
        StopAllCoroutines();
        StartCoroutine(FadeSounds(0.0f));
    }

    public override void CheckPowerDependency()
    {
        if (!dependsOnThePower)
        {
            return;
        }

        for (int i = 0; i < particlesFire.Length; i++)
        {
            particlesFire[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        fireCollider.enabled = false;

        StopAllCoroutines();
        StartCoroutine(FadeSounds(0.0f));
    }

    private IEnumerator FadeSounds(float targetVolume)
    {
        if(targetVolume != 0.0f)
        {
            soundSource.Play();
        }

        // MoveTowards lands exactly on the target, so the equality test ends the loop; at
        // soundFadeSpeed 0.5 a full fade takes 2 s.
        while (soundSource.volume != targetVolume)
        {
            soundSource.volume = Mathf.MoveTowards(soundSource.volume, targetVolume, Time.deltaTime * soundFadeSpeed);
            yield return null;
        }

        // The source stops only after reaching silence, so a fade-out is heard to the end.
        if(targetVolume == 0.0f)
        {
            soundSource.Stop();
        }
    }
}
