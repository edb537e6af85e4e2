/*
 * Turns this object about the world vertical axis each frame so its forward points horizontally
 * away from the camera, switching to the main camera when the tracked one goes inactive.
 */
using UnityEngine;

public class BillboardCylindrical : MonoBehaviour {

	public Transform targetCamera;

	public void Awake() {
		if (!targetCamera) {
			targetCamera = Camera.main.transform;
		}
	}

	public void Update () {
		if(!targetCamera.gameObject.activeInHierarchy) {
            if (!Camera.main) {
                return;
            }
            targetCamera = Camera.main.transform;
		}
		this.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(this.transform.position - targetCamera.position, Vector3.up));
	}
}
