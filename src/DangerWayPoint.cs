/*
 * Forms a graph of waypoints that the player moves between by pointing. Entering a point, after an
 * optional delay, spawns one line prefab for each non-null connected point. Each line gets a child
 * box collider with a VivePointerTarget: a click exits this point and enters the target after
 * delayShow, and hovering changes the line's material colours. While the player is on the point,
 * Update moves each line's near end under the player's head, scrolls a highlight along the line
 * and refits its collider. Exiting destroys the lines and stops these updates.
 */
using UnityEngine;

public class DangerWayPoint : MonoBehaviour {
	public DangerWayPoint[] connectedPoints;
	public GameObject prefabWayLine;
	public float offsetHeight;
	public float offsetWayLineEnds;
	public float delayShow;
	public float highlightSpeed;

	/// <summary>
	/// Matches connectedPoints by index, with null entries wherever the connected point is null.
	/// </summary>
	LineRenderer[] instantiatedWayLines;
	bool isPlayerOnPoint;

	public void OnDrawGizmosSelected() {
		Gizmos.DrawSphere(transform.position + Vector3.up * 1, 0.5f);
		foreach(DangerWayPoint connectedPoint in connectedPoints) {
			if(connectedPoint != null) {
				Gizmos.DrawLine(transform.position + Vector3.up * 1, connectedPoint.transform.position + Vector3.up * 1);
			}
		}
	}

	public void Update() {
		if(isPlayerOnPoint) {
			OnPlayerStay();
		}
	}

	public void StartPlayerEnter() {
		StartCoroutine(OnPlayerEnter());
	}

	/// <summary>
	/// The lines are built only after the delay, and isPlayerOnPoint is set only once every line
	/// exists, so OnPlayerStay never runs on a partly filled array.
	/// </summary>
	public System.Collections.IEnumerator OnPlayerEnter(float delay = 0) {
		yield return new WaitForSeconds(delay);

		instantiatedWayLines = new LineRenderer[connectedPoints.Length];
		for(int i = 0; i < connectedPoints.Length; i++) {
			if(connectedPoints[i] == null) {
				continue;
			}
			
			// Instantiated under this point, keeping its world position. End 1 is near this point
			// and end 0 is near the target, each pulled inward by offsetWayLineEnds and raised by
			// offsetHeight.
			instantiatedWayLines[i] = Instantiate(prefabWayLine, transform, true).GetComponent<LineRenderer>();
			instantiatedWayLines[i].SetPosition(1, transform.position + (connectedPoints[i].transform.position - transform.position).normalized * offsetWayLineEnds + Vector3.up * offsetHeight);
			instantiatedWayLines[i].SetPosition(0, connectedPoints[i].transform.position - (connectedPoints[i].transform.position - transform.position).normalized * offsetWayLineEnds + Vector3.up * offsetHeight);

			Transform boxCollider = new GameObject("Collider").transform;
			boxCollider.gameObject.AddComponent<BoxCollider>();
			boxCollider.gameObject.AddComponent<VivePointerTarget>();
			boxCollider.parent = instantiatedWayLines[i].transform;
			// The collider sits at the line's midpoint and faces along it; its z scale is the line
			// length, so ends 4 apart give a z scale of 4.
			boxCollider.position = (instantiatedWayLines[i].GetPosition(0) + instantiatedWayLines[i].GetPosition(1)) / 2;
			boxCollider.rotation = Quaternion.LookRotation(instantiatedWayLines[i].GetPosition(1) - instantiatedWayLines[i].GetPosition(0));
			boxCollider.localScale = new Vector3(1, 0.1f, (instantiatedWayLines[i].GetPosition(1) - instantiatedWayLines[i].GetPosition(0)).magnitude);

			// Copied into locals so each lambda captures this iteration's target and line, not the
			// shared loop index.
			DangerWayPoint wayTarget = connectedPoints[i];
			LineRenderer wayLine = instantiatedWayLines[i];
			boxCollider.GetComponent<VivePointerTarget>().onPointerClick.RemoveAllListeners();
			// A click first exits this point, which destroys every line including this collider,
			// then starts the target's enter coroutine on this component.
			boxCollider.GetComponent<VivePointerTarget>().onPointerClick.AddListener(()=> { OnPlayerExit(); });
			boxCollider.GetComponent<VivePointerTarget>().onPointerClick.AddListener(()=> { StartCoroutine(wayTarget.OnPlayerEnter(delayShow)); });
			// Hover enter sets a half-alpha tint and a cyan highlight; hover exit clears both.
			boxCollider.GetComponent<VivePointerTarget>().onPointerHoverEnter.AddListener(()=> { wayLine.material.SetColor("_TintColor", new Color(0, 0, 0, 0.5f)); });
			boxCollider.GetComponent<VivePointerTarget>().onPointerHoverEnter.AddListener(()=> { wayLine.material.SetColor("_HighlightColor", Color.cyan * 2); });
			boxCollider.GetComponent<VivePointerTarget>().onPointerHoverExit.AddListener(()=> { wayLine.material.SetColor("_TintColor", Color.clear); });
			boxCollider.GetComponent<VivePointerTarget>().onPointerHoverExit.AddListener(()=> { wayLine.material.SetColor("_HighlightColor", Color.black); });
		}

		isPlayerOnPoint = true;
	}
	public void OnPlayerExit() {
		for(int i = 0; i < instantiatedWayLines.Length; i++) {
			if(instantiatedWayLines[i] == null) {
				continue;
			}
			Destroy(instantiatedWayLines[i].gameObject);
		}
		instantiatedWayLines = null;
		
		isPlayerOnPoint = false;
	}
	public void OnPlayerStay() {
		// The camera position is projected onto the plane through this point at right angles to
		// its up axis, so the near end follows the head sideways but not up and down.
		Vector3 headNoNeck = transform.position + Vector3.ProjectOnPlane(Camera.main.transform.position - transform.position, transform.up);

		for(int i = 0; i < instantiatedWayLines.Length; i++) {
			if(instantiatedWayLines[i] == null) {
				continue;
			}
			// Only end 1 moves; end 0 stays fixed near the target.
			instantiatedWayLines[i].SetPosition(1, headNoNeck + (connectedPoints[i].transform.position - headNoNeck).normalized * offsetWayLineEnds + Vector3.up * offsetHeight);
			
			float distance = Vector3.Distance(instantiatedWayLines[i].GetPosition(0), instantiatedWayLines[i].GetPosition(1));
			// Mathf.Repeat keeps the highlight in 0..distance, so stepping below 0 wraps to the
			// far end; with a distance of 5, -0.2 becomes 4.8.
			instantiatedWayLines[i].material.SetFloat("_HighlightPos", Mathf.Repeat(instantiatedWayLines[i].material.GetFloat("_HighlightPos") - Time.deltaTime * highlightSpeed, distance));

			// The collider is refitted every frame to follow the moved end.
			Transform boxCollider = instantiatedWayLines[i].GetComponentInChildren<BoxCollider>().transform;
			boxCollider.position = (instantiatedWayLines[i].GetPosition(0) + instantiatedWayLines[i].GetPosition(1)) / 2;
			boxCollider.rotation = Quaternion.LookRotation(instantiatedWayLines[i].GetPosition(1) - instantiatedWayLines[i].GetPosition(0));
			boxCollider.localScale = new Vector3(1, 0.1f, (instantiatedWayLines[i].GetPosition(1) - instantiatedWayLines[i].GetPosition(0)).magnitude);
		}
	}
}
