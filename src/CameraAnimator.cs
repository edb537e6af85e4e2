/*
 * Swings the camera's local yaw back and forth between minAngle and maxAngle with smoothed,
 * speed-capped motion, starting at minAngle and heading for maxAngle first.
 */
using UnityEngine;

public class CameraAnimator : MonoBehaviour {

	public Transform tfCamera;
	public float minAngle;
	public float maxAngle;
	public float maxSpeed;
	public float smooth;

	private float targetAngle;
	private float rotateVelocity;

	public void Start () {
		tfCamera.localRotation = Quaternion.Euler(0.0f, minAngle, 0.0f);
		targetAngle = maxAngle;
	}
	
	public void Update () {
		tfCamera.localRotation = Quaternion.Euler(0.0f, Mathf.SmoothDampAngle(tfCamera.localRotation.eulerAngles.y, targetAngle, ref rotateVelocity, smooth, maxSpeed), 0.0f);
		
		// Within 0.1 degrees of either end the target flips to the other end, so the sweep
		// repeats.
		if(Mathf.Abs(tfCamera.localRotation.eulerAngles.y - minAngle) < 0.1f) {
			targetAngle = maxAngle;
		}
		if (Mathf.Abs(tfCamera.localRotation.eulerAngles.y - maxAngle) < 0.1f) {
			targetAngle = minAngle;
		}
	}
}
