/*
 * Drives a laser beam along this transform's forward ray. When a canvas is assigned, the ray is
 * handed to the CurvedUI input module as its custom controller ray. The beam's z scale is the
 * distance to the physics hit when a CurvedUIRaycaster there reports graphics under the pointer,
 * and 10000 otherwise. The beam thickens while the left mouse button is held.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI {
public class CUI_GunController : MonoBehaviour {

    [SerializeField]
    private CurvedUISettings ControlledCanvas;

    [SerializeField]
    Transform LaserBeamTransform;


    void Update () {
        Ray ray = new Ray(transform.position, transform.forward);

        if (ControlledCanvas)
            CurvedUIInputModule.CustomControllerRay = ray;

        float laserLength = 10000;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, laserLength))
        {
            int hitCount = 0;
            // Only objects with a Graphic whose depth is not -1 are counted, so pointing at an
            // empty part of a canvas leaves the beam at full length.
            if(hit.transform.GetComponent<CurvedUIRaycaster>() != null)
              hitCount = hit.transform.GetComponent<CurvedUIRaycaster>().GetObjectsUnderPointer().FindAll(x => (x.GetComponent<Graphic>() != null && x.GetComponent<Graphic>().depth != -1)).Count;

            laserLength = hitCount == 0 ? 10000 : Vector3.Distance(hit.point, transform.position);

        }

        LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyZ(laserLength);

        if (Input.GetMouseButton(0))
        {
            LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyX(0.75f).ModifyY(0.75f);
        }
        else
        {
            LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyX(0.2f).ModifyY(0.2f);
        }
	}
}
}
