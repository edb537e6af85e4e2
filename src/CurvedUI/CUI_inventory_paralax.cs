/*
 * Moves a front and a back transform in opposite directions from their start positions as the
 * mouse crosses the screen, which gives a parallax effect. Start must record those positions
 * before Update offsets them.
 */
using UnityEngine;

namespace CurvedUI {
public class CUI_inventory_paralax : MonoBehaviour {

    [SerializeField]
    private Transform front;
    [SerializeField]
    private Transform back;
    private Vector3 initFG;
    private Vector3 initBG;
    /// <summary>
    /// Passed as both bounds of the remap range, in the same world units as the positions it
    /// offsets.
    /// </summary>
    public float change =50;
	// Use this for initialization
	void Start () {
        initFG = front.position;
        initBG = back.position;
	}
	
	// Update is called once per frame
	void Update () {
        // The back layer uses the same remapped value with the opposite sign, so the two layers
        // always move apart symmetrically.
        front.position = front.position.ModifyX(initFG.x + (Input.mousePosition.x.Remap(0, Screen.width, -change, change)));
        back.position = back.position.ModifyX(initBG.x - (Input.mousePosition.x.Remap(0, Screen.width, -change, change)));


        // The vertical offset is multiplied by height/width, which is 0.5625 on a 1920x1080
        // screen.
        front.position = front.position.ModifyY(initFG.y + (Input.mousePosition.y.Remap(0, Screen.height, -change, change)* ((float)Screen.height/ Screen.width)));
        back.position = back.position.ModifyY(initBG.y - (Input.mousePosition.y.Remap(0, Screen.height, -change, change) * ((float)Screen.height / Screen.width)));
    }
}
}
