/*
 * Each frame feeds the CurvedUI input module a ray along this transform's forward direction and
 * the held state of Fire1; the mouse position is recorded at start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI{
public class CUI_GunMovement : MonoBehaviour {

    [SerializeField]
    CurvedUISettings mySettings;


    [SerializeField]
    private Transform pivot;

    private Vector3 lastMouse;
    [SerializeField]
    private float sensitivity = 0.1f;

    void Start() {
        lastMouse = Input.mousePosition;
        
    }

    void Update () {

	    Ray ray = new Ray(transform.position, transform.forward);
        CurvedUIInputModule.CustomControllerRay = ray;
        // GetButton is true on every frame the button is held, not only the frame it is pressed.
        CurvedUIInputModule.CustomControllerButtonDown = Input.GetButton("Fire1");


	}
}
}
