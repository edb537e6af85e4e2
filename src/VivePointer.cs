/*
 * Casts a ray forward from this controller each frame and draws a two-point line to whatever it
 * hits, hiding the line when nothing is hit. It tracks one VivePointerTarget at a time, sending
 * hover exit to the old target before hover enter to the new one. The line uses the target
 * gradient over a target and the default gradient elsewhere, and a click is sent when this hand's
 * joystick button is pressed.
 */
using UnityEngine;

public class VivePointer : MonoBehaviour {

	public LineRenderer line;
	public bool isRight;
	public Gradient colorDefault;
	public Gradient colorTarget;
	
	VivePointerTarget currentTarget;

	public void Start() {
		// Without a line renderer the component disables itself, so Update never runs.
		if(!line)  {
			enabled = false;
		}
		else {
			line.positionCount = 2;
			line.enabled = false;
		}
	}

	public void Update () {
		RaycastHit hit;
		if(Physics.Raycast(transform.position, transform.forward, out hit))  {
			line.enabled = true;
			if(hit.collider.gameObject.GetComponent<VivePointerTarget>()) {
				if(currentTarget != hit.collider.gameObject.GetComponent<VivePointerTarget>()) {
					if(currentTarget) {
						currentTarget.OnPointerHoverExit();
					}
					currentTarget = hit.collider.gameObject.GetComponent<VivePointerTarget>();
					currentTarget.OnPointerHoverEnter();
				}

				line.colorGradient = colorTarget;
				line.SetPosition(0, transform.position);
				line.SetPosition(1, hit.point);

				// The right hand listens to JoystickButton15 and the left to JoystickButton14;
				// GetKeyDown is true only on the frame of the press.
				if(isRight ? Input.GetKeyDown(KeyCode.JoystickButton15) : Input.GetKeyDown(KeyCode.JoystickButton14) ) {
					    hit.collider.gameObject.GetComponent<VivePointerTarget>().OnPointerClick();
				}
			}
			else {
				if(currentTarget) {
					currentTarget.OnPointerHoverExit();
					currentTarget = null;
				}

				line.SetPosition(0, transform.position);
				line.SetPosition(1, hit.point);
				line.colorGradient = colorDefault;
			}
		}
		else {
			// Clearing the target on a miss means that hitting the same target again raises hover
			// enter again.
			if(currentTarget) {
				currentTarget.OnPointerHoverExit();
				currentTarget = null;
			}
			line.enabled = false;
		}
	}
}
