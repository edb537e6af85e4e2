/*
 * Activates maintenance objects, then plays random clips at random delays until stopped.
 * routineMaintenance is non-null while running, so a second start is ignored and the stop calls do
 * nothing when idle.
 */
using System.Collections;
using UnityEngine;

public class Risk_Maintenance : Risk
{
	public GameObject [] activeObjects;
	public AudioSource [] soundSource;
	public float soundDelayMin;
	public float soundDelayMax;

	private Coroutine routineMaintenance;

	public override void StartRisk()
	{
		if(routineMaintenance != null)
		{
			return;
		}
		
		routineMaintenance = StartCoroutine(MaintenanceSounds());
	}

	public override void TerminateRisk()
	{
		if(routineMaintenance == null)
		{
			return;
		}

        StopCoroutine(routineMaintenance);
        routineMaintenance = null;

        for (int i = 0; i < soundSource.Length; i++)
		{
            soundSource[i].Stop();
		}
	}

    public override void CheckPowerDependency()
	{
		if(!dependsOnThePower || routineMaintenance == null)
		{
			return;
		}
		
        StopCoroutine(routineMaintenance);
        routineMaintenance = null;

        for (int i = 0; i < soundSource.Length; i++)
        {
            soundSource[i].Stop();
        }
    }

	private IEnumerator MaintenanceSounds()
	{
		for (int i = 0; i < activeObjects.Length; i ++)
		{
			// Nothing here deactivates these again; terminate and the power check only stop the
			// sounds.
			activeObjects[i].SetActive(true);
		}

		while (true)
		{
			int soundIndex = -1;

			// A source is picked again each frame until one is idle, so one source never restarts
			// mid-clip.
			while (soundIndex == -1 || soundSource[soundIndex].isPlaying)
			{
				soundIndex = Random.Range(0, soundSource.Length);
				yield return null;
			}

			soundSource[soundIndex].Play();

			// The delay counts from the clip's start, so a clip longer than the delay can overlap
			// the next one.
			yield return new WaitForSeconds(Random.Range(soundDelayMin, soundDelayMax));
		}
	}
}
