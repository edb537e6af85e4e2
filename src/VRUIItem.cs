/*
 * Keeps a BoxCollider sized to this UI element's RectTransform so raycasts can hit it. The size is
 * checked on enable and whenever values change in the editor, and a collider is added if none
 * exists.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class VRUIItem : MonoBehaviour
{
    private BoxCollider boxCollider;
    private RectTransform rectTransform;

    #region OnEnable Implementation
    void OnEnable()
    {
        ValidateCollider();
    }
    #endregion

    #region OnValidate Implementation
    void OnValidate()
    {
        ValidateCollider();
    }
    #endregion 

    #region ValidateCollider Implementation
    private void ValidateCollider()
    {
        rectTransform = GetComponent<RectTransform>();
        boxCollider = GetComponent<BoxCollider>();

        if (boxCollider == null)
        {
            boxCollider = gameObject.AddComponent<BoxCollider>();
        }

        // sizeDelta is two-dimensional, so the collider's depth becomes 0.
        boxCollider.size = rectTransform.sizeDelta;
    }
    #endregion
}
