/*
 * Lets a UI element be dragged from one curved canvas to another. On drag start it stores the
 * offset between the element's local position and the cursor's point on its current canvas. During
 * the drag it casts a physics ray, from the mouse in MOUSE mode and from the screen centre
 * otherwise. When the hit collider belongs to a different CurvedUISettings canvas, the element is
 * reparented there, its transform is reset and its vertex effects look up their settings again. It
 * is then placed at the cursor's point on that canvas plus the stored offset.
 */
using UnityEngine.EventSystems;

namespace CurvedUI
{
    using UnityEngine;

    public class CUI_DragBetweenCanvases : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Offset from the cursor's canvas point to the element's local position, fixed at drag
        /// start and added back on every drag frame.
        /// </summary>
        Vector2 dragPoint;

        public void OnBeginDrag(PointerEventData data)
        {
            Debug.Log("OnBeginDrag");
            Vector2 newPos = Vector2.zero;
            // For control methods other than MOUSE or GAZE this yields zero, so the offset becomes
            // the element's own local position.
            RaycastPosition(out newPos);
            // With the element at (100, 50) and the cursor landing at (80, 40), the offset is (20,
            // 10), so the element keeps that gap under the cursor.
            dragPoint = new Vector2(((RectTransform)transform).localPosition.x,
                                    ((RectTransform)transform).localPosition.y) 
                        - newPos;
        }

        public void OnDrag(PointerEventData data)
        {
            CurvedUISettings parentCanvas = GetComponentInParent<CurvedUISettings>();

            Ray controllerRay = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
            if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.MOUSE)
            {
                controllerRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            }
            else if(CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.GAZE)
            {
                controllerRay = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
            }

            RaycastHit hit;

            // With no physics hit, or a hit outside any curved canvas, the element stays where it
            // was this frame.
            if (Physics.Raycast(controllerRay, out hit))
            {
                CurvedUISettings canvasHit = hit.collider.GetComponentInParent<CurvedUISettings>();

                Vector2 cursorPosOnCanvas = Vector2.zero;

                if (canvasHit != null)
                {
                    // Reparenting happens only when the hit canvas differs, so a drag within one
                    // canvas leaves the hierarchy untouched.
                    if (canvasHit != parentCanvas)
                    {
                        this.transform.SetParent(canvasHit.transform);
                        this.transform.ResetTransform();

                        // After the move, each child vertex effect is told to find its parent
                        // settings again, so it picks up the new canvas.
                        foreach(CurvedUIVertexEffect c in this.GetComponentsInChildren<CurvedUIVertexEffect>())
                        {
                            c.FindParentSettings(true);
                        }
                    }

                    // The ray is converted into the hit canvas's 2D space, and the offset from
                    // drag start is reused even after a canvas switch.
                    canvasHit.RaycastToCanvasSpace(controllerRay, out cursorPosOnCanvas);

                    ((RectTransform)transform).localPosition = cursorPosOnCanvas + dragPoint;
                }
            }
        }

        /// <summary>
        /// Fills newPos with the cursor's point in the parent canvas's space, using the mouse ray
        /// or a screen-centre ray; any other control method gives zero.
        /// </summary>
        void RaycastPosition(out Vector2 newPos)
        {
            if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.MOUSE)
            {
                Ray controllerRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                this.GetComponentInParent<CurvedUISettings>().RaycastToCanvasSpace(controllerRay, out newPos);
            }
            else if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.GAZE)
            {
                Ray controllerRay = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
                this.GetComponentInParent<CurvedUISettings>().RaycastToCanvasSpace(controllerRay, out newPos);
            }
            else
            {
                newPos = Vector2.zero;
            }
        }

        public void OnEndDrag(PointerEventData data)
        {
            Debug.Log("OnEndDrag");
        }
    }
}
