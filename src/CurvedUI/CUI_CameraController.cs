/*
 * Exposes the most recently awakened instance through a static field, with serialized camera,
 * rotation margin and editor-only settings.
 */
using UnityEngine;

namespace CurvedUI{
public class CUI_CameraController : MonoBehaviour {
    public static CUI_CameraController instance;

    [SerializeField]
    private Transform CameraObject;

    [SerializeField]
    private float rotationMargin = 25;

    [SerializeField]
    private bool runInEditorOnly = true;

    void Awake() {
        instance = this;
    }
}

}
