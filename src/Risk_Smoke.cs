/*
 * Ramps room smoke up from nothing and, once it is full, ramps corridor smoke by raising its
 * emission and its parent's height scale. Both ramps run as chained coroutines, so terminate or
 * the power check stops whichever is running and halts new particles.
 */
using System.Collections;
using UnityEngine;

public class Risk_Smoke : Risk
{
    [Header("References")]
    public ParticleSystem particleSmoke;
    public ParticleSystem particleCorridorSmoke;
    public Transform parentCorridorSmoke;

    [Header("Settings")]
    public float increaseSpeedSmoke;
    public float increaseSpeedCorridorSmoke;

    private bool isStarted;

    public override void StartRisk()
    {
        // isStarted is never reset, so the ramp runs at most once per object, even after
        // terminate; this also means the authored maximum rate is read only before it is
        // overwritten.
        if(isStarted)
        {
            return;
        }

        StartCoroutine(IncreaseSmoke());
        isStarted = true;
    }

    public override void TerminateRisk()
    {
        StopAllCoroutines();
        
        particleSmoke.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        particleCorridorSmoke.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    public override void CheckPowerDependency()
    {
        if(!dependsOnThePower)
        {
            return;
        }

        StopAllCoroutines();

        particleSmoke.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        particleCorridorSmoke.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    private IEnumerator IncreaseSmoke()
    {
        float timer = 0.0f;

        // The authored rate and start colour are taken as the full-strength values.
        var emissionControl = particleSmoke.emission;
        var mainControl = particleSmoke.main;
        float maxRate = emissionControl.rateOverTime.constant;
        Color maxColor = mainControl.startColor.color;

        particleSmoke.Play();

        // Clamp01 makes timer reach exactly 1, ending the loop; at increaseSpeedSmoke 0.25 the
        // ramp takes 4 s, and halfway both rate and alpha are at half.
        while (timer != 1.0f)
        {
            timer = Mathf.Clamp01(timer + Time.deltaTime * increaseSpeedSmoke);

            emissionControl.rateOverTime = timer * maxRate;
            mainControl.startColor = new Color(maxColor.r, maxColor.g, maxColor.b, maxColor.a * timer);
            yield return null;
        }

        // Corridor smoke begins only after room smoke is full.
        StartCoroutine(IncreaseCorridorSmoke());
    }

    private IEnumerator IncreaseCorridorSmoke()
    {
        float timer = 0.0f;

        var emissionControl = particleCorridorSmoke.emission;
        float maxRate = emissionControl.rateOverTime.constant;

        particleCorridorSmoke.Play();

        while (timer != 1.0f)
        {
            timer = Mathf.Clamp01(timer + Time.deltaTime * increaseSpeedCorridorSmoke);

            emissionControl.rateOverTime = timer * maxRate;
            // Height scale grows with the rate, from 0 to 1.
            parentCorridorSmoke.localScale = new Vector3(1, timer, 1);
            yield return null;
        }
    }
}
