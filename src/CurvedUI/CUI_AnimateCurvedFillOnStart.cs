/*
 * Plays a start-up animation on the CurvedUI ring fill: noisy flicker with a loading label for the
 * first 1.5 seconds, then a ramp to full with an active label until 2.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI {
public class CUI_AnimateCurvedFillOnStart : MonoBehaviour {
	void Update () {
		CurvedUISettings cs = GetComponent<CurvedUISettings> ();
		Text t = GetComponentInChildren<Text> ();

		if(Time.time<1.5f){
			cs.RingFill =Mathf.PerlinNoise(Time.time*30.23234f,Time.time*30.2313f)*0.15f;
			t.text="Accesing Mainframe...";
		}else if(Time.time < 2.5f){
			cs.RingFill = Mathf.Clamp(cs.RingFill+Time.deltaTime*3,0,1);
			t.text="Mainframe Active";
		}
	}
}
}
