/*
 * A trigger volume that reacts to the main camera and to blocking objects. When the camera enters
 * a trigger that is not an exit, an inverse sphere found by path is faded in, and the audio
 * listener volume falls as its alpha rises. At an exit trigger, blocking objects are destroyed; at
 * any other trigger they get a Die animation trigger and their AI is disabled. HideInverseSphere
 * fades the sphere back out, brings the volume back up and then deactivates the sphere.
 */
using System.Collections;
using UnityEngine;

public class EnterCameraBehavior : MonoBehaviour {
	public bool isExit;
	public Material inverseSphereMaterial;
	public float fadeTime;
	GameObject inverseSphere;

    public void Start() {
		inverseSphere = GameObject.Find("ViveSpace/Camera/InverseSphere");
	}
    
	public void OnTriggerEnter(Collider other) {	
		if(other.tag == "MainCamera" && !isExit) {
			ShowInverseSphere();
		}
		if(other.tag == "TS_BlockingObject") {
			if(isExit) {
				Object.Destroy(other.gameObject);
			}
			else {
				other.GetComponent<Animator>().SetTrigger("Die");
				other.GetComponent<PS_AI>().DisableAI();
			}
		}
	}

	public void ShowInverseSphere() {
        // Does nothing if Start did not find the sphere.
        if(!inverseSphere) return;
        StartCoroutine(UnFadeInverseSphere());
	}

	public void HideInverseSphere() {
        if(!inverseSphere) return;
        StartCoroutine(FadeInverseSphere());
	}

	IEnumerator UnFadeInverseSphere() {
		inverseSphere.SetActive(true);
		// Alpha always restarts at 0, whatever state the material was in.
		inverseSphereMaterial.color = new Color(0, 0, 0, 0);
		while(inverseSphereMaterial.color.a < 1) {
			// Alpha rises by deltaTime / fadeTime each frame; with a fadeTime of 2, the fade takes
			// about 2 seconds while the volume drops from 1 to 0.
			inverseSphereMaterial.color = new Color(inverseSphereMaterial.color.r, inverseSphereMaterial.color.g, inverseSphereMaterial.color.b, inverseSphereMaterial.color.a + (Time.deltaTime / fadeTime));
			AudioListener.volume = Mathf.Clamp01(1 - inverseSphereMaterial.color.a);
			yield return null;
		}
	}
	IEnumerator FadeInverseSphere() {
		inverseSphere.SetActive(true);
		inverseSphereMaterial.color = new Color(1, 1, 1, 1);
		while(inverseSphereMaterial.color.a > 0) {
			inverseSphereMaterial.color = new Color(inverseSphereMaterial.color.r, inverseSphereMaterial.color.g, inverseSphereMaterial.color.b, inverseSphereMaterial.color.a - (Time.deltaTime / fadeTime));
			AudioListener.volume = Mathf.Clamp01(1 - inverseSphereMaterial.color.a);
			yield return null;
		}
		// Deactivated only after alpha has reached 0 or below.
		inverseSphere.SetActive(false);
	}
}
