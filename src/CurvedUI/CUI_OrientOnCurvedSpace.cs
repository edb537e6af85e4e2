using UnityEngine;

namespace CurvedUI {
	public class CUI_OrientOnCurvedSpace : MonoBehaviour {
		public CurvedUISettings mySettings;

		void Awake () {
			mySettings = GetComponentInParent<CurvedUISettings> ();
		}

		void Update () {
			//Find this objects position in Canvas local space - this is usefull since world coordinates are
			//not reliable when canvases are overlapping.
			var localPosOnCanvas = mySettings.transform.worldToLocalMatrix.MultiplyPoint3x4 (this.transform.parent.position);

			// Maps the parent's flat canvas position onto the curved surface. The element faces
			// the curved normal at the parent's local position and keeps the parent's up.
			this.transform.position = mySettings.CanvasToCurvedCanvas (localPosOnCanvas);
			this.transform.rotation = Quaternion.LookRotation (mySettings.CanvasToCurvedCanvasNormal (this.transform.parent.localPosition), this.transform.parent.up);
		}
	}
}
