/*
 * Stores the mouse position at start, alongside a serialized sensitivity and a movement flag.
 */
using UnityEngine;

public class CUI_CameraRotationOnButtonHeld : MonoBehaviour {
    Vector3 oldMousePos;

    [SerializeField]
    float Sensitivity = 0.5f;

    private bool move = true;

    void Start() {
        oldMousePos = Input.mousePosition;
    }
}
