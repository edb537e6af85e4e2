/*
 * Animates one sign face from a shared SignAnimationSettings asset. StartAnim stops any running
 * animation and, if the object is active, shows a static result in Standard or Undefinied mode: a
 * white colour or the last sprite. In Matrix mode it loops a sprite sequence or an alpha fade
 * instead. Each change goes through the renderer's material, which gives this sign its own
 * instance.
 */
using UnityEngine;
using System.Collections;

public class SignAnim : MonoBehaviour
{

	[SerializeField] private SignAnimationSettings Settings;

	private float startDelay { get { return Settings.startDelay; } }
	private float endDelay { get { return Settings.endDelay; } }
	private float speedTime { get { return Settings.speedTime; } }
	private Sprite[] Arrows { get { return Settings.Arrows; } }
	private bool Loop { get { return Settings.Loop; } }
	private bool JustFade { get{ return Settings.JustFade; } }
	private float delayBetweenFade { get { return Settings.delayBetweenFade; } }

    public void StartAnim()
    {
		StopAllCoroutines ();
		if (JustFade)
		{
			// StartCoroutine needs an active object, so an inactive sign is left as it is.
			if (gameObject.activeInHierarchy)
			{
				switch (ScenarioHandler.Instance.CurrentlySelectedMode)
				{
					case ScenarioHandler.ScenarioType.Undefinied:
					case ScenarioHandler.ScenarioType.Standard:

						GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
						break;
					case ScenarioHandler.ScenarioType.Matrix:

						StartCoroutine(FadeCoroutine());
						break;
				}

				
			}
		}
        else
		{
			if (gameObject.activeInHierarchy)
			{
				switch (ScenarioHandler.Instance.CurrentlySelectedMode)
				{
					case ScenarioHandler.ScenarioType.Undefinied:
					case ScenarioHandler.ScenarioType.Standard:
						GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Arrows[Arrows.Length - 1].texture);

						break;
					case ScenarioHandler.ScenarioType.Matrix:

						StartCoroutine(AnimCoroutine());
						break;
				}
			}
		}
	}

    /// <summary>
    /// Example: 4 sprites, startDelay 1, speedTime 0.25 and endDelay 0.5 give a 2.5 s cycle; frame
    /// 0 also shows during the start delay.
    /// </summary>
    IEnumerator AnimCoroutine()
	{

		GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Arrows[0].texture);
		yield return new WaitForSeconds (startDelay);
		int index = 0;
		while (index != Arrows.Length)
		{
			GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Arrows [index].texture);
			index++;
			yield return new WaitForSeconds (speedTime);
		}
		yield return new WaitForSeconds (endDelay);
		if (Loop)
		{
			// Looping restarts the whole coroutine, including startDelay.
			StartCoroutine (AnimCoroutine ());
		}
	}

    IEnumerator FadeCoroutine()
	{
		yield return new WaitForSeconds (startDelay);
		float time = 0;
		Color whiteColor = Color.white;
		// Fade-in uses the first half of speedTime: with speedTime 2, alpha rises over 1 s, holds
		// for delayBetweenFade, then falls over the next 1 s.
		while (time <= speedTime/2)
		{
			time += Time.deltaTime;
			whiteColor.a = Mathf.Lerp (0, 1, time / (speedTime/2));
			GetComponent<MeshRenderer>().material.SetColor("_Color", whiteColor);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (delayBetweenFade);
		while (time <= speedTime)
		{
			time += Time.deltaTime;
			// t counts from the middle of speedTime, so the fade-out starts at full alpha.
			whiteColor.a = Mathf.Lerp (1, 0, (time - speedTime/2) / (speedTime/2));
			GetComponent<MeshRenderer>().material.SetColor("_Color", whiteColor);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (endDelay);
		if (Loop)
		{
			StartCoroutine (FadeCoroutine ());
		}
	}

	public void SetStandardCross()
	{
		GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);


	}

}
