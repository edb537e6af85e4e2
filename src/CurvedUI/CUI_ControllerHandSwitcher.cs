/*
 * Holds a serialized reference to a laser pointer object.
 */
using UnityEngine;

namespace CurvedUI {
public class CUI_ControllerHandSwitcher : MonoBehaviour {
	[SerializeField]
	GameObject LaserPointer;

}
}
