/*
 * Animates a wet look on named groups of materials. SimulateExtinguisher finds a group by name,
 * sets each material's splat center to the group's center, and then ramps two shader floats from 0
 * up to the group's configured maxima. OnDestroy sets those floats back to 0 on every group's
 * materials, so the wet values do not stay on the materials after this object is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtinguisherHandler : MonoBehaviour
{
    public static ExtinguisherHandler Instance { get; private set; }

    public ExtinguisherGroup[] extinguisherGroups;

    [System.Serializable]
    public struct ExtinguisherGroup
    {
        public string name;
        public Transform center;
        public Material[] wetMaterials;
        public float wetnessScale;
        public float wetnessRange;
        /// <summary>
        /// The animation speeds are fractions per second: a speed of 0.5 takes 2 seconds to reach
        /// full value.
        /// </summary>
        public float wetnessScaleAnimSpeed;
        public float wetnessRangeAnimSpeed;
    }

    public void Awake()
    {
        Instance = this;
    }

    public void SimulateExtinguisher(string name)
    {
        for (int i = 0; i < extinguisherGroups.Length; i++)
        {
            if(extinguisherGroups[i].name == name)
            {
                StartCoroutine(AnimateWet(i));
                break;
            }
        }
    }

    public void OnDestroy()
    {
        for (int i = 0; i < extinguisherGroups.Length; i++)
        {
            Material[] mats = extinguisherGroups[i].wetMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].SetFloat("_WetnessScale", 0);
                mats[j].SetFloat("_SplatRange", 0);
            }
        }
    }

    private IEnumerator AnimateWet(int index)
    {
        float rateScale = 0;
        float rateRange = 0;
        Material[] mats = extinguisherGroups[index].wetMaterials;

        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].SetVector("_SplatCenter", extinguisherGroups[index].center.position);
        }

        // Waits one frame after setting the splat center before the ramp starts.
        yield return null;

        // Clamp01 lets each rate land exactly on 1, which ends the loop. A speed of 0 keeps its
        // rate below 1, so the loop then runs every frame without end. Example: wetnessScale 0.8
        // at speed 2 gives _WetnessScale 0.4 after 0.25 s and reaches 0.8 after 0.5 s.
        while (rateScale != 1 || rateRange != 1)
        {
            rateScale = Mathf.Clamp01(rateScale + Time.deltaTime * extinguisherGroups[index].wetnessScaleAnimSpeed);
            rateRange = Mathf.Clamp01(rateRange + Time.deltaTime * extinguisherGroups[index].wetnessRangeAnimSpeed);
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i].SetFloat("_WetnessScale", rateScale * extinguisherGroups[index].wetnessScale);
                mats[i].SetFloat("_SplatRange", rateRange * extinguisherGroups[index].wetnessRange);
            }

            yield return null;
        }
    }
}
