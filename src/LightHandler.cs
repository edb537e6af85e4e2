/*
 * Switches the scene between normal, power-off and warning lighting by changing emission colours
 * on materials, the TV video and beam light intensities. Awake caches the normal emission colours
 * so that power-on and OnDestroy can restore them. Each state change starts an UpdateGI coroutine,
 * which updates the GI materials, reorders the reflection probes by camera position and renders
 * them twice.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Video;

public class LightHandler : MonoBehaviour {

    public Material[] lightEmissions;
    public Renderer[] lightEmissiveObjects;
    public Material[] panicLigthEmission;
    public Renderer[] panicLightEmissiveObjects;
    public ReflectionProbe[] reflections;
    public Light[] beamLights;
    public VideoPlayer videoTVs;

    public static LightHandler Instance { get; private set; }

    /// <summary>
    /// Matches lightEmissions index for index and is filled in Awake.
    /// </summary>
    private Color[] lightEmissionValues;

    public void Awake() {
        Instance = this;

        lightEmissionValues = new Color[lightEmissions.Length];
        for (int i = 0; i < lightEmissions.Length; i++) {
            lightEmissionValues[i] = lightEmissions[i].GetColor("_EmissionColor");
        }
    }

    public void Start() {
        StartCoroutine(UpdateGI());
    }

    /// <summary>
    /// Sets normal emissions back to their cached colours and panic emissions to black, undoing
    /// what the Simulate methods wrote into these materials.
    /// </summary>
    public void OnDestroy() {
        for (int i = 0; i < lightEmissions.Length; i++) {
            lightEmissions[i].SetColor("_EmissionColor", lightEmissionValues[i]);
        }
        for(int i = 0; i < panicLigthEmission.Length; i++) {
            panicLigthEmission[i].SetColor("_EmissionColor", Color.black);
        }
    }

    public void SimulatePowerOff() {
        for (int i = 0; i < lightEmissions.Length; i++) {
            lightEmissions[i].SetColor("_EmissionColor", Color.black);
        }
        if (videoTVs) {
            videoTVs.Stop();
            // Releasing the render texture drops the last frame it held.
            videoTVs.targetTexture.Release();
        }
        StartCoroutine(UpdateGI());
    }

    public void SimulatePowerOn() {
        for (int i = 0; i < lightEmissions.Length; i++) {
            lightEmissions[i].SetColor("_EmissionColor", lightEmissionValues[i]);
        }
        if (videoTVs) {
            videoTVs.Play();
        }
        StartCoroutine(UpdateGI());
    }

    public void SimulateWarningOn() {
        for (int i = 0; i < panicLigthEmission.Length; i++) {
            // Doubling white gives an emission brighter than 1 on each channel.
            panicLigthEmission[i].SetColor("_EmissionColor", Color.white * 2.0f);
        }
        foreach(var panicLight in beamLights) {
            panicLight.intensity = 1.0f;
        }
        StartCoroutine(UpdateGI());
    }

    public void SimulateWarningOff() {
        for (int i = 0; i < panicLigthEmission.Length; i++) {
            panicLigthEmission[i].SetColor("_EmissionColor", Color.black);
        }
        foreach (var panicLight in beamLights) {
            panicLight.intensity = 0.0f;
        }
        StartCoroutine(UpdateGI());
    }

    private IEnumerator UpdateGI() {
        // UpdateGIMaterials on each renderer makes global illumination pick up the new emission
        // colours.
        foreach (Renderer lightRenderer in lightEmissiveObjects) {
            lightRenderer.UpdateGIMaterials();
        }
        foreach (Renderer lightRenderer in panicLightEmissiveObjects) {
            lightRenderer.UpdateGIMaterials();
        }
        
        ReorderReflectionProbes();

        // Probes render after 0.5 seconds and again after another 1 second, and each pass waits
        // for every probe to finish.
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(UpdateReflections());
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(UpdateReflections());
    }

    private void ReorderReflectionProbes() {
        // With no main camera, the probe order stays as it was.
        if (!Camera.main) {
            return;
        }
        // The new order is whatever the heap's ToArray yields, ranked by a comparer built from the
        // camera position.
        var prioritisedProbes = new BinaryHeap<ReflectionProbe>(new ReflectionProbeComparer(Camera.main.transform.position));
        foreach (var probe in reflections) {
            prioritisedProbes.Insert(probe);
        }
        reflections = prioritisedProbes.ToArray();
    }

    private IEnumerator UpdateReflections() {
        foreach (ReflectionProbe oneReflection in reflections) {
            int renderId = oneReflection.RenderProbe();
            // Probes render one at a time, waiting frames until each is done, so those earlier in
            // the array update first.
            while (!oneReflection.IsFinishedRendering(renderId)) {
                yield return null;
            }
        }
    }
}
